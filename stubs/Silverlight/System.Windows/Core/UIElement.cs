// Silverlight stand-in: UIElement and FrameworkElement. Not Silverlight's code: no layout and no drawing. A size is
// Width/Height when set, else the nearest sized ancestor's (Stretch; none through a StackPanel or Canvas) or 0 (a
// vertical StackPanel: its visible children one under another; a UserControl: its content's); MeasureOverride runs
// once when an element joins the live tree. An element's offset counts the children above it in a vertical StackPanel
// and an item's cell in its ItemsControl's panel; Loaded is raised (on the dispatcher) when an element joins the tree
// under the root visual or an open Popup; input events are raised when code or the host stand-in raises them, and bubble up.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), null);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Register("Effect", typeof(Media.Effects.Effect), typeof(UIElement), null);
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityMaskProperty = DependencyProperty.Register("OpacityMask", typeof(Brush), typeof(UIElement), null);
        public static readonly DependencyProperty UseLayoutRoundingProperty = DependencyProperty.Register("UseLayoutRounding", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register("AllowDrop", typeof(bool), typeof(UIElement), null);
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), null);

        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent("MouseLeftButtonUp");
        public static readonly RoutedEvent MouseRightButtonDownEvent = new RoutedEvent("MouseRightButtonDown");
        public static readonly RoutedEvent MouseRightButtonUpEvent = new RoutedEvent("MouseRightButtonUp");
        public static readonly RoutedEvent MouseWheelEvent = new RoutedEvent("MouseWheel");
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown");
        public static readonly RoutedEvent KeyUpEvent = new RoutedEvent("KeyUp");
        public static readonly RoutedEvent TextInputEvent = new RoutedEvent("TextInput");

        internal DependencyObject TreeParent;
        internal bool IsLive;
        private readonly List<KeyValuePair<RoutedEvent, Delegate>> _handledToo = new List<KeyValuePair<RoutedEvent, Delegate>>();

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public Media.Effects.Effect Effect { get { return (Media.Effects.Effect)GetValue(EffectProperty); } set { SetValue(EffectProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public Brush OpacityMask { get { return (Brush)GetValue(OpacityMaskProperty); } set { SetValue(OpacityMaskProperty, value); } }
        public bool UseLayoutRounding { get { return (bool)GetValue(UseLayoutRoundingProperty); } set { SetValue(UseLayoutRoundingProperty, value); } }
        public bool AllowDrop { get { return (bool)GetValue(AllowDropProperty); } set { SetValue(AllowDropProperty, value); } }
        public CacheMode CacheMode { get { return (CacheMode)GetValue(CacheModeProperty); } set { SetValue(CacheModeProperty, value); } }

        /// <summary>
        /// DesiredSize here is the same value as RenderSize, taken from Width, Height or an
        /// ancestor's size. In Silverlight, DesiredSize is the result of the last Measure call.
        /// </summary>
        public Size DesiredSize { get { return RenderSize; } }
        public Size RenderSize { get { return new Size(StandInWidth, StandInHeight); } }
        internal virtual double StandInWidth { get { return 0; } }
        internal virtual double StandInHeight { get { return 0; } }

        /// <summary>
        /// Measure, Arrange, UpdateLayout, InvalidateMeasure and InvalidateArrange do nothing in
        /// this stub and no size is recomputed, unlike Silverlight, where they run the layout pass
        /// that sets DesiredSize, ActualWidth and ActualHeight.
        /// </summary>
        public void Measure(Size availableSize) { }
        public void Arrange(Rect finalRect) { }
        public void UpdateLayout() { }
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Point a = OffsetToRoot(this), b = visual == null ? new Point() : OffsetToRoot(visual);
            return new MatrixTransform { Matrix = new Matrix(1, 0, 0, 1, a.X - b.X, a.Y - b.Y) };
        }

        /// <summary>Offset of an element from the top of its tree: Canvas.Left/Top, Margin and TranslateTransforms on the way up.</summary>
        internal static Point OffsetToRoot(UIElement e)
        {
            double x = 0, y = 0;
            for (UIElement u = e; u != null; u = VisualTreeHelper.GetParent(u) as UIElement)
            {
                double l = Canvas.GetLeft(u), t = Canvas.GetTop(u);
                if (!double.IsNaN(l)) x += l;
                if (!double.IsNaN(t)) y += t;
                FrameworkElement fe = u as FrameworkElement;
                if (fe != null) { x += fe.Margin.Left; y += fe.Margin.Top; }
                StackPanel sp = u.TreeParent as StackPanel;
                if (sp != null && sp.Orientation == Orientation.Vertical) y += sp.HeightBefore(u);
                ItemsControl ic = u.TreeParent as ItemsControl;
                if (ic != null && ic.ItemsHost != null) { Point o = ic.ItemsHost.ItemOffset(ic.ItemContainerGenerator.IndexFromContainer(u)); x += o.X; y += o.Y; }
                TranslateTransform tt = u.RenderTransform as TranslateTransform;
                if (tt != null) { x += tt.X; y += tt.Y; }
                CompositeTransform ct = u.RenderTransform as CompositeTransform;
                if (ct != null) { x += ct.TranslateX; y += ct.TranslateY; }
                if (u is Popup) { x += ((Popup)u).HorizontalOffset; y += ((Popup)u).VerticalOffset; }
                if (u.TreeParent is Popup) { x += ((Popup)u.TreeParent).HorizontalOffset; y += ((Popup)u.TreeParent).VerticalOffset; }
            }
            return new Point(x, y);
        }

        // ---- input ----
        internal static UIElement Captured;

        /// <summary>
        /// CaptureMouse always succeeds here and just replaces the captured element, without
        /// raising LostMouseCapture on the element that held capture before. Silverlight can refuse
        /// capture and return false, for example when another element already holds it.
        /// </summary>
        public bool CaptureMouse() { Captured = this; return true; }

        public void ReleaseMouseCapture()
        {
            if (Captured != this) return;
            Captured = null;
            if (LostMouseCapture != null) LostMouseCapture(this, new MouseEventArgs());
        }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event MouseButtonEventHandler MouseRightButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler LostMouseCapture;
        public event MouseWheelEventHandler MouseWheel;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event TextCompositionEventHandler TextInput;
        public event TextCompositionEventHandler TextInputStart;
        public event TextCompositionEventHandler TextInputUpdate;
        public event DragEventHandler DragEnter;
        public event DragEventHandler DragLeave;
        public event DragEventHandler DragOver;
        public event DragEventHandler Drop;

        /// <summary>
        /// Only the eight event names in the switch are wired up. A handler for any other routed
        /// event with handledEventsToo false is dropped without an error, and one added with
        /// handledEventsToo true is kept but runs only when RaiseRouted is called with that name.
        /// </summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            if (handledEventsToo) { _handledToo.Add(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler)); return; }
            switch (routedEvent.Name)
            {
                case "MouseLeftButtonDown": MouseLeftButtonDown += (MouseButtonEventHandler)handler; break;
                case "MouseLeftButtonUp": MouseLeftButtonUp += (MouseButtonEventHandler)handler; break;
                case "MouseRightButtonDown": MouseRightButtonDown += (MouseButtonEventHandler)handler; break;
                case "MouseRightButtonUp": MouseRightButtonUp += (MouseButtonEventHandler)handler; break;
                case "MouseWheel": MouseWheel += (MouseWheelEventHandler)handler; break;
                case "KeyDown": KeyDown += (KeyEventHandler)handler; break;
                case "KeyUp": KeyUp += (KeyEventHandler)handler; break;
                case "TextInput": TextInput += (TextCompositionEventHandler)handler; break;
            }
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            _handledToo.RemoveAll(p => p.Key == routedEvent && p.Value == handler);
            switch (routedEvent.Name)
            {
                case "MouseLeftButtonDown": MouseLeftButtonDown -= (MouseButtonEventHandler)handler; break;
                case "MouseLeftButtonUp": MouseLeftButtonUp -= (MouseButtonEventHandler)handler; break;
                case "MouseRightButtonDown": MouseRightButtonDown -= (MouseButtonEventHandler)handler; break;
                case "MouseRightButtonUp": MouseRightButtonUp -= (MouseButtonEventHandler)handler; break;
                case "MouseWheel": MouseWheel -= (MouseWheelEventHandler)handler; break;
                case "KeyDown": KeyDown -= (KeyEventHandler)handler; break;
                case "KeyUp": KeyUp -= (KeyEventHandler)handler; break;
                case "TextInput": TextInput -= (TextCompositionEventHandler)handler; break;
            }
        }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnMouseEnter(MouseEventArgs e) { }
        protected virtual void OnMouseLeave(MouseEventArgs e) { }
        protected virtual void OnMouseMove(MouseEventArgs e) { }
        protected virtual void OnKeyDown(KeyEventArgs e) { }
        protected virtual void OnKeyUp(KeyEventArgs e) { }
        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }
        protected virtual void OnMouseWheel(MouseWheelEventArgs e) { }

        /// <summary>Raises a routed input event on this element and its parents (bubbling, stopping when Handled).
        /// Used by the host stand-in and by the stand-in's own controls.</summary>
        internal void RaiseRouted(string name, RoutedEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            bool bubbles = name != "MouseEnter" && name != "MouseLeave" && name != "GotFocus" && name != "LostFocus";
            for (UIElement u = this; u != null; u = bubbles ? VisualTreeHelper.GetParent(u) as UIElement : null)
            {
                u.RaiseOwn(name, e);
                if (!bubbles) break;
            }
        }

        private void RaiseOwn(string name, RoutedEventArgs e)
        {
            bool handled = IsHandled(e);
            if (!handled) InvokeOwn(name, e);
            foreach (KeyValuePair<RoutedEvent, Delegate> p in _handledToo.ToArray())
                if (p.Key.Name == name) p.Value.DynamicInvoke(this, e);
        }

        private static bool IsHandled(RoutedEventArgs e)
        {
            MouseButtonEventArgs mb = e as MouseButtonEventArgs;
            if (mb != null) return mb.Handled;
            KeyEventArgs k = e as KeyEventArgs;
            if (k != null) return k.Handled;
            MouseWheelEventArgs w = e as MouseWheelEventArgs;
            if (w != null) return w.Handled;
            return false;
        }

        private void InvokeOwn(string name, RoutedEventArgs e)
        {
            switch (name)
            {
                case "MouseLeftButtonDown": OnMouseLeftButtonDown((MouseButtonEventArgs)e); if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, (MouseButtonEventArgs)e); break;
                case "MouseLeftButtonUp": OnMouseLeftButtonUp((MouseButtonEventArgs)e); if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, (MouseButtonEventArgs)e); break;
                case "MouseRightButtonDown": if (MouseRightButtonDown != null) MouseRightButtonDown(this, (MouseButtonEventArgs)e); break;
                case "MouseRightButtonUp": if (MouseRightButtonUp != null) MouseRightButtonUp(this, (MouseButtonEventArgs)e); break;
                case "MouseMove": OnMouseMove((MouseEventArgs)e); if (MouseMove != null) MouseMove(this, (MouseEventArgs)e); break;
                case "MouseEnter": OnMouseEnter((MouseEventArgs)e); if (MouseEnter != null) MouseEnter(this, (MouseEventArgs)e); break;
                case "MouseLeave": OnMouseLeave((MouseEventArgs)e); if (MouseLeave != null) MouseLeave(this, (MouseEventArgs)e); break;
                case "MouseWheel": OnMouseWheel((MouseWheelEventArgs)e); if (MouseWheel != null) MouseWheel(this, (MouseWheelEventArgs)e); break;
                case "KeyDown": OnKeyDown((KeyEventArgs)e); if (KeyDown != null) KeyDown(this, (KeyEventArgs)e); break;
                case "KeyUp": OnKeyUp((KeyEventArgs)e); if (KeyUp != null) KeyUp(this, (KeyEventArgs)e); break;
                case "GotFocus": OnGotFocus(e); if (GotFocus != null) GotFocus(this, e); break;
                case "LostFocus": OnLostFocus(e); if (LostFocus != null) LostFocus(this, e); break;
            }
        }

        // ---- tree ----
        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        /// <summary>Makes child a child of this element in the stand-in's tree (and Loaded when this one is live).</summary>
        internal void AttachChild(DependencyObject child)
        {
            UIElement u = child as UIElement;
            if (u == null) return;
            if (u.TreeParent != null && u.TreeParent != this)
                throw new InvalidOperationException("Element is already the child of another element.");
            u.TreeParent = this;
            if (IsLive && !(this is Popup)) u.SetLive(true);
        }

        internal void DetachChild(DependencyObject child)
        {
            UIElement u = child as UIElement;
            if (u == null || u.TreeParent != this) return;
            u.TreeParent = null;
            u.SetLive(false);
        }

        internal void SetLive(bool live)
        {
            if (IsLive == live) return;
            IsLive = live;
            if (live) OnJoinedLiveTree(); else OnLeftLiveTree();
            foreach (UIElement c in new List<UIElement>(VisualChildren)) c.SetLive(live);
            Popup p = this as Popup;
            if (p != null && p.Child != null) p.Child.SetLive(live && p.IsOpen);
        }

        internal virtual void OnJoinedLiveTree() { }
        internal virtual void OnLeftLiveTree() { }
    }

    public abstract class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizeChanged));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizeChanged));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(OnDataContextChanged));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(OnStyleChanged));
        public static readonly DependencyProperty CursorProperty = DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), null);
        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(FrameworkElement), null);
        public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty ActualHeightProperty = DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), null);

        private ResourceDictionary _resources;
        private readonly TriggerCollection _triggers = new TriggerCollection();
        /// <summary>The x:Name table of a XAML tree, or of names registered at run time.</summary>
        internal Dictionary<string, object> NameScope;

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public Cursor Cursor { get { return (Cursor)GetValue(CursorProperty); } set { SetValue(CursorProperty, value); } }
        public FlowDirection FlowDirection { get { return (FlowDirection)GetValue(FlowDirectionProperty); } set { SetValue(FlowDirectionProperty, value); } }
        public Markup.XmlLanguage Language { get; set; }
        public TriggerCollection Triggers { get { return _triggers; } }

        /// <summary>Width when set, else the nearest sized ancestor's (the stand-in does no layout).</summary>
        public double ActualWidth { get { return StandInWidth; } }
        public double ActualHeight { get { return StandInHeight; } }
        internal override double StandInWidth { get { double w = Width; return double.IsNaN(w) ? Stretched(true) : w; } }
        internal override double StandInHeight { get { double h = Height; return double.IsNaN(h) ? Math.Max(StackedHeight, Stretched(false)) : h; } }
        /// <summary>What the default Stretch alignment gives an element without a size: the nearest ancestor's set size
        /// (none through a StackPanel or Canvas, which give their children their own size).</summary>
        private double Stretched(bool width)
        {
            if (width ? HorizontalAlignment != HorizontalAlignment.Stretch : VerticalAlignment != VerticalAlignment.Stretch) return 0;
            for (FrameworkElement p = TreeParent as FrameworkElement; p != null && !(p is StackPanel) && !(p is Canvas); p = p.TreeParent as FrameworkElement)
                if (!double.IsNaN(width ? p.Width : p.Height)) return width ? p.Width : p.Height;
            return 0;
        }
        /// <summary>The height without a Height of its own: 0, or what a vertical StackPanel or a UserControl holds.</summary>
        internal virtual double StackedHeight { get { return 0; } }

        public DependencyObject Parent { get { return TreeParent; } }

        public ResourceDictionary Resources
        {
            get { if (_resources == null) _resources = new ResourceDictionary(); return _resources; }
            set { _resources = value; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;
        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;
        public event DependencyPropertyChangedEventHandler DataContextChanged;

        public virtual void OnApplyTemplate() { }

        protected virtual Size MeasureOverride(Size availableSize) { return new Size(); }
        protected virtual Size ArrangeOverride(Size finalSize) { return finalSize; }

        public object FindName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            object found;
            // the nearest namescope up the tree
            for (DependencyObject d = this; d != null; d = VisualTreeHelper.GetParent(d))
            {
                FrameworkElement fe = d as FrameworkElement;
                if (fe != null && fe.NameScope != null)
                {
                    if (fe.NameScope.TryGetValue(name, out found)) return found;
                    break;
                }
            }
            // names given at run time: search the tree below the top
            DependencyObject top = this;
            for (DependencyObject p = VisualTreeHelper.GetParent(top); p != null; p = VisualTreeHelper.GetParent(p)) top = p;
            // Silverlight's FindName looks only in the namescope. This stub also falls back to
            // searching every element under the top of the tree by Name, so it finds elements
            // added in code that were never registered.
            return FindByName(top as UIElement, name) ?? FindByName(this, name);
        }

        private static object FindByName(UIElement e, string name)
        {
            if (e == null) return null;
            FrameworkElement fe = e as FrameworkElement;
            if (fe != null)
            {
                if (fe.Name == name) return fe;
                object r;
                if (fe.NameScope != null && fe.NameScope.TryGetValue(name, out r)) return r;
            }
            foreach (UIElement c in e.VisualChildren)
            {
                object r = FindByName(c, name);
                if (r != null) return r;
            }
            Popup p = e as Popup;
            if (p != null && p.Child != null) return FindByName(p.Child, name);
            return null;
        }

        /// <summary>Registers a name in this element's namescope (the XAML loader and RegisterName use it).</summary>
        internal void RegisterNameInScope(string name, object scopedElement)
        {
            if (NameScope == null) NameScope = new Dictionary<string, object>();
            NameScope[name] = scopedElement;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, Binding binding)
        {
            return BindingExpression.Attach(this, dp, binding);
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression be;
            return Bindings != null && Bindings.TryGetValue(dp, out be) ? be : null;
        }

        internal override object GetInheritedValue(DependencyProperty dp)
        {
            if (dp == DataContextProperty)
            {
                FrameworkElement p = VisualTreeHelper.GetParent(this) as FrameworkElement;
                if (p == null && TreeParent is FrameworkElement) p = (FrameworkElement)TreeParent;
                return p == null ? null : p.DataContext;
            }
            return DependencyProperty.UnsetValue;
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).DataContextChangedTree(e);
        }

        internal void DataContextChangedTree(DependencyPropertyChangedEventArgs e)
        {
            if (DataContextChanged != null) DataContextChanged(this, e);
            if (Bindings != null) foreach (BindingExpression be in new List<BindingExpression>(Bindings.Values)) be.Refresh();
            foreach (UIElement c in VisualChildren)
            {
                FrameworkElement fe = c as FrameworkElement;
                if (fe != null && fe.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue) fe.DataContextChangedTree(e);
            }
        }

        private static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Style s = e.NewValue as Style;
            if (s != null) s.ApplyTo((FrameworkElement)d);
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)d;
            if (!fe.IsLive || fe.SizeChanged == null) return;
            double ow = e.Property == WidthProperty ? (double)e.OldValue : fe.Width;
            double oh = e.Property == HeightProperty ? (double)e.OldValue : fe.Height;
            Size old = new Size(double.IsNaN(ow) ? 0 : ow, double.IsNaN(oh) ? 0 : oh);
            Size now = fe.RenderSize;
            // SizeChanged is raised here only when Width or Height is set on a live element. The
            // old and new sizes come from those properties and ancestors, whereas Silverlight
            // raises SizeChanged after a layout pass changes the actual size.
            fe.Dispatcher.BeginInvoke(() => { if (fe.SizeChanged != null) fe.SizeChanged(fe, new SizeChangedEventArgs(old, now)); });
        }

        internal override void OnJoinedLiveTree()
        {
            if (Bindings != null) foreach (BindingExpression be in new List<BindingExpression>(Bindings.Values)) be.Refresh();
            Dispatcher.BeginInvoke(() =>
            {
                if (!IsLive) return;
                if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
                // MeasureOverride is called once, with infinite space, when the element joins the
                // live tree. Its result is discarded and ArrangeOverride is never called, while
                // Silverlight calls both on every layout pass.
                MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity)); // once, as a parent that leaves the size open
                Size s = RenderSize;
                if (SizeChanged != null && (s.Width != 0 || s.Height != 0)) SizeChanged(this, new SizeChangedEventArgs(new Size(), s));
                if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
            });
        }

        internal override void OnLeftLiveTree()
        {
            Dispatcher.BeginInvoke(() => { if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this }); });
        }
    }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public abstract class TriggerBase : DependencyObject { }
    public sealed class EventTrigger : TriggerBase
    {
        private readonly List<Media.Animation.BeginStoryboard> _actions = new List<Media.Animation.BeginStoryboard>();
        public RoutedEvent RoutedEvent { get; set; }
        public List<Media.Animation.BeginStoryboard> Actions { get { return _actions; } }
    }
    public sealed class TriggerCollection : List<TriggerBase> { }

    public class CacheMode : DependencyObject { }
}
