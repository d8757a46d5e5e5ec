// Silverlight stand-in: ButtonBase/ToggleButton/RepeatButton, RangeBase/ScrollBar, Popup (System.Windows.Controls.Primitives).
// Not Silverlight's code: Click is raised by OnClick (code or the host stand-in); a Popup's child is live while open.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// A toggle's click flips IsChecked before Click and the command run, and every IsChecked
    /// change, from code too, raises Checked, Unchecked or Indeterminate; a Popup lists itself in
    /// OpenPopups while open and posts Opened and Closed through its Dispatcher.
    /// </summary>
    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);
        public ClickMode ClickMode { get { return (ClickMode)GetValue(ClickModeProperty); } set { SetValue(ClickModeProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        /// <summary>
        /// These three are never set by this stub, so they stay false, whereas Silverlight updates
        /// them from pointer and focus input.
        /// </summary>
        public bool IsPressed { get; protected set; }
        public bool IsMouseOver { get; protected set; }
        public bool IsFocused { get; protected set; }
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
            ICommand c = Command;
            if (c != null && c.CanExecute(CommandParameter)) c.Execute(CommandParameter);
        }

        /// <summary>A click as the user makes it (the host stand-in calls this through StandIn.Click).</summary>
        internal void PerformClick() { if (IsEnabled) OnClick(); }
    }

    public class RepeatButton : ButtonBase
    {
        /// <summary>
        /// Plain stored numbers starting at 0; nothing here raises Click repeatedly while the
        /// button is held, as Silverlight's RepeatButton does.
        /// </summary>
        public int Delay { get; set; }
        public int Interval { get; set; }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), null);
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get { return (bool)GetValue(IsThreeStateProperty); } set { SetValue(IsThreeStateProperty, value); } }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        protected override void OnClick() { OnToggle(); base.OnClick(); }

        protected virtual void OnToggle()
        {
            if (IsChecked == true) IsChecked = IsThreeState ? (bool?)null : false;
            else IsChecked = IsChecked.HasValue;
        }

        protected virtual void OnChecked(RoutedEventArgs e) { if (Checked != null) Checked(this, e); }
        protected virtual void OnUnchecked(RoutedEventArgs e) { if (Unchecked != null) Unchecked(this, e); }
        protected virtual void OnIndeterminate(RoutedEventArgs e) { if (Indeterminate != null) Indeterminate(this, e); }
        internal virtual void OnCheckedChanged(bool? value) { }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton t = (ToggleButton)d;
            bool? v = (bool?)e.NewValue;
            t.OnCheckedChanged(v);
            RoutedEventArgs a = new RoutedEventArgs { OriginalSource = t };
            if (v == true) t.OnChecked(a); else if (v == false) t.OnUnchecked(a); else t.OnIndeterminate(a);
        }
    }

    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));
        /// <summary>
        /// Value is stored as given, with no coercion into Minimum to Maximum, unlike Silverlight's
        /// RangeBase, which keeps it inside the range.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnValueChangedStatic));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeBase), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));
        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
        public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            if (ValueChanged != null) ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }
        private static void OnValueChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeBase)d).OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }
    }

    public enum ScrollEventType { SmallDecrement, SmallIncrement, LargeDecrement, LargeIncrement, ThumbPosition, ThumbTrack, First, Last, EndScroll }

    public sealed class ScrollEventArgs : RoutedEventArgs
    {
        public ScrollEventArgs(ScrollEventType scrollEventType, double newValue) { ScrollEventType = scrollEventType; NewValue = newValue; }
        public double NewValue { get; private set; }
        public ScrollEventType ScrollEventType { get; private set; }
    }

    public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

    public sealed class ScrollBar : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBar), null);
        public static readonly DependencyProperty ViewportSizeProperty = DependencyProperty.Register("ViewportSize", typeof(double), typeof(ScrollBar), null);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public double ViewportSize { get { return (double)GetValue(ViewportSizeProperty); } set { SetValue(ViewportSizeProperty, value); } }
        /// <summary>
        /// Never raised in this stub; Silverlight raises it as the user drags or clicks the bar.
        /// </summary>
        public event ScrollEventHandler Scroll;
    }

    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(OnChildChanged));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false, OnIsOpenChanged));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(Popup), null);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(Popup), null);

        /// <summary>The popups that are open now (the host stand-in shows them with the tree).</summary>
        internal static readonly List<Popup> OpenPopups = new List<Popup>();

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }
        public event EventHandler Opened;
        public event EventHandler Closed;

        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Popup p = (Popup)d;
            UIElement old = e.OldValue as UIElement;
            if (old != null && old.TreeParent == p) { old.TreeParent = null; old.SetLive(false); }
            UIElement now = e.NewValue as UIElement;
            if (now != null) { now.TreeParent = p; if (p.IsOpen) now.SetLive(true); }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Popup p = (Popup)d;
            bool open = (bool)e.NewValue;
            // A popup appears in OpenPopups at most once, however often IsOpen is set true, and
            // leaves it on close.
            lock (OpenPopups) { if (open) { if (!OpenPopups.Contains(p)) OpenPopups.Add(p); } else OpenPopups.Remove(p); }
            if (p.Child != null) p.Child.SetLive(open);
            if (open) { if (p.Opened != null) p.Dispatcher.BeginInvoke(() => { if (p.Opened != null) p.Opened(p, EventArgs.Empty); }); }
            else if (p.Closed != null) p.Dispatcher.BeginInvoke(() => { if (p.Closed != null) p.Closed(p, EventArgs.Empty); });
        }
    }

}

namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T NewValue { get; private set; }
        public T OldValue { get; private set; }
    }
}
