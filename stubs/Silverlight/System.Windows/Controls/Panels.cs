// Silverlight stand-in: Panel, Grid, Canvas, StackPanel, Border, UIElementCollection and the Grid definitions.
// Not Silverlight's code: children are kept and attached properties stored; nothing is measured or arranged
// (a vertical StackPanel only adds up its children's heights, see FrameworkElement.StackedHeight).
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Keeps the panel tree as data: a Panel's Children collection and a Border's Child attach and
    /// detach their elements to the owner, and the Canvas and Grid attached values are only stored
    /// for readers to fetch.
    /// </summary>
    public enum Orientation { Vertical = 0, Horizontal = 1 }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(UIElement owner)
        {
            OnAdded = e => owner.AttachChild(e);
            OnRemoved = e => owner.DetachChild(e);
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        public static readonly DependencyProperty IsItemsHostProperty = DependencyProperty.Register("IsItemsHost", typeof(bool), typeof(Panel), null);
        private readonly UIElementCollection _children;
        protected Panel() { _children = new UIElementCollection(this); }
        public UIElementCollection Children { get { return _children; } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public bool IsItemsHost { get { return (bool)GetValue(IsItemsHostProperty); } }
        /// <summary>Where an ItemsControl's item of that index stands in this panel, its items host (a WrapPanel's cell).</summary>
        internal virtual Point ItemOffset(int index) { return new Point(); }
        internal override IEnumerable<UIElement> VisualChildren { get { return _children.Items.ToArray(); } }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));
        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static int GetZIndex(UIElement element) { return (int)element.GetValue(ZIndexProperty); }
        public static void SetZIndex(UIElement element, int value) { element.SetValue(ZIndexProperty, value); }
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        /// <summary>Vertical: the visible children one under another (their heights and margins).</summary>
        internal override double StackedHeight { get { return Orientation == Orientation.Vertical ? HeightBefore(null) : 0; } }

        /// <summary>The height of the visible children above child (all of them for null).</summary>
        internal double HeightBefore(UIElement child)
        {
            // Collapsed children and any that aren't FrameworkElements add nothing; two visible
            // children of ActualHeight 20 with Margin 5 top and bottom give HeightBefore(null) =
            // 60, and 30 for the second child.
            double y = 0;
            foreach (UIElement c in Children)
            {
                if (c == child) break;
                FrameworkElement fe = c as FrameworkElement;
                if (c.Visibility == Visibility.Visible && fe != null) y += fe.ActualHeight + fe.Margin.Top + fe.Margin.Bottom;
            }
            return y;
        }
    }

    public abstract class VirtualizingPanel : Panel { }

    public class VirtualizingStackPanel : VirtualizingPanel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(VirtualizingStackPanel), null);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        /// <summary>
        /// These scrolling methods have empty bodies here, whereas Silverlight's
        /// VirtualizingStackPanel moves its scroll offset.
        /// </summary>
        public virtual void LineUp() { }
        public virtual void LineDown() { }
        public virtual void MouseWheelUp() { }
        public virtual void MouseWheelDown() { }
        public virtual void MouseWheelLeft() { }
        public virtual void MouseWheelRight() { }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(Grid), null);
        private readonly RowDefinitionCollection _rows = new RowDefinitionCollection();
        private readonly ColumnDefinitionCollection _cols = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get { return _rows; } }
        public ColumnDefinitionCollection ColumnDefinitions { get { return _cols; } }
        public bool ShowGridLines { get { return (bool)GetValue(ShowGridLinesProperty); } set { SetValue(ShowGridLinesProperty, value); } }
        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(FrameworkElement element) { return (int)element.GetValue(RowSpanProperty); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(FrameworkElement element) { return (int)element.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(RowDefinition), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(RowDefinition), new PropertyMetadata(double.PositiveInfinity));
        public GridLength Height { get { return (GridLength)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        /// <summary>
        /// Only an absolute Height yields a number; star and auto rows give 0 because no layout
        /// runs, while Silverlight reports the size layout gave the row.
        /// </summary>
        public double ActualHeight { get { return Height.IsAbsolute ? Height.Value : 0; } }
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(ColumnDefinition), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(ColumnDefinition), new PropertyMetadata(double.PositiveInfinity));
        public GridLength Width { get { return (GridLength)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        /// <summary>
        /// As with RowDefinition.ActualHeight: absolute widths only, and star and auto columns give
        /// 0.
        /// </summary>
        public double ActualWidth { get { return Width.IsAbsolute ? Width.Value : 0; } }
    }

    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition> { }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Border), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(OnChildChanged));
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Border b = (Border)d;
            b.DetachChild(e.OldValue as UIElement);
            b.AttachChild(e.NewValue as UIElement);
        }
        internal override IEnumerable<UIElement> VisualChildren { get { UIElement c = Child; if (c != null) yield return c; } }
    }
}
