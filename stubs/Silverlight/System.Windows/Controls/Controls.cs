// Silverlight stand-in: Control, ContentControl, UserControl, buttons, TextBlock/TextBox, Image, ScrollViewer,
// ProgressBar and friends. Not Silverlight's code: values are stored and read back; Click is raised by code or by
// the host stand-in (StandIn.Click); nothing is drawn; a template is applied only where a control's default style in its
// assembly's themes/generic.xaml gives one (DefaultTemplates); a ContentTemplate shows a Content that is no element.
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled = 0, Auto = 1, Hidden = 2, Visible = 3 }
    public enum ClickMode { Release = 0, Press = 1, Hover = 2 }
    public enum CharacterCasing { Normal, Lower, Upper }

    public abstract class Control : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), null);
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(Control), null);
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(Control), null);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty IsTabStopProperty = DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(Control), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), null);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), null);
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), null);
        public static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(Control), null);

        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public FontStretch FontStretch { get { return (FontStretch)GetValue(FontStretchProperty); } set { SetValue(FontStretchProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }
        protected object DefaultStyleKey { get { return GetValue(DefaultStyleKeyProperty); } set { SetValue(DefaultStyleKeyProperty, value); } }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control c = (Control)d;
            if (c.IsEnabledChanged != null) c.IsEnabledChanged(c, e);
        }

        internal static Control Focused;

        public bool Focus()
        {
            if (!IsEnabled || Visibility != Visibility.Visible) return false;
            Control old = Focused;
            if (old == this) return true;
            Focused = this;
            if (old != null) old.RaiseRouted("LostFocus", new RoutedEventArgs());
            RaiseRouted("GotFocus", new RoutedEventArgs());
            return true;
        }

        /// <summary>The visual tree of the control's default template (see DefaultTemplates), or null.</summary>
        internal FrameworkElement TemplateRoot;

        public bool ApplyTemplate() { return DefaultTemplates.Apply(this); }
        /// <summary>
        /// When no default template has been applied, this stub searches the control's own names,
        /// whereas Silverlight returns null unless the name is in the applied template.
        /// </summary>
        protected DependencyObject GetTemplateChild(string childName) { return (TemplateRoot ?? this).FindName(childName) as DependencyObject; }
        internal override void OnJoinedLiveTree() { ApplyTemplate(); base.OnJoinedLiveTree(); }
        internal virtual void OnTemplateApplying() { }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentPropertyChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(OnContentTemplateChanged));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }
        /// <summary>The ContentTemplate's content that shows a Content which is no element (its DataContext).</summary>
        private UIElement _templated;

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl c = (ContentControl)d;
            if (c.TemplateRoot != null) { c.OnContentChanged(e.OldValue, e.NewValue); return; }
            c.DetachChild(e.OldValue as UIElement);
            c.AttachChild(e.NewValue as UIElement);
            c.ShowTemplated();
            c.OnContentChanged(e.OldValue, e.NewValue);
        }

        private static void OnContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((ContentControl)d).ShowTemplated(); }

        private void ShowTemplated()
        {
            if (_templated != null) { DetachChild(_templated); _templated = null; }
            if (Content == null || Content is UIElement || ContentTemplate == null) return;
            FrameworkElement fe = ContentTemplate.LoadContent() as FrameworkElement;
            if (fe == null) return;
            fe.DataContext = Content;
            _templated = fe;
            AttachChild(fe);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }
        internal override IEnumerable<UIElement> VisualChildren { get { UIElement u = TemplateRoot ?? Content as UIElement ?? _templated; if (u != null) yield return u; } }

        /// <summary>The template shows the content from now on (through its TemplateBinding Content).</summary>
        internal override void OnTemplateApplying()
        {
            DetachChild(Content as UIElement);
            if (_templated != null) { DetachChild(_templated); _templated = null; }
        }
    }

    [ContentProperty("Content")]
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(OnContentPropertyChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), null);
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }
        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentPresenter c = (ContentPresenter)d;
            c.DetachChild(e.OldValue as UIElement);
            c.AttachChild(e.NewValue as UIElement);
        }
        internal override IEnumerable<UIElement> VisualChildren { get { UIElement u = Content as UIElement; if (u != null) yield return u; } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentPropertyChanged));
        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        internal override double StackedHeight { get { FrameworkElement c = Content as FrameworkElement; return c != null && c.Visibility == Visibility.Visible ? c.ActualHeight + c.Margin.Top + c.Margin.Bottom : 0; } }
        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControl c = (UserControl)d;
            c.DetachChild(e.OldValue as UIElement);
            c.AttachChild(e.NewValue as UIElement);
        }
        internal override IEnumerable<UIElement> VisualChildren { get { UIElement u = Content; if (u != null) yield return u; } }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), null);
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), null);
        public Uri NavigateUri { get { return (Uri)GetValue(NavigateUriProperty); } set { SetValue(NavigateUriProperty, value); } }
        public string TargetName { get { return (string)GetValue(TargetNameProperty); } set { SetValue(TargetNameProperty, value); } }

        /// <summary>After the Click handlers, a link with an address is opened through the hosting page.</summary>
        protected override void OnClick()
        {
            base.OnClick();
            if (NavigateUri != null && Browser.HtmlPage.IsEnabled) Browser.HtmlPage.Window.Navigate(NavigateUri, TargetName);
        }
    }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), null);
        public string GroupName { get { return (string)GetValue(GroupNameProperty); } set { SetValue(GroupNameProperty, value); } }

        protected override void OnToggle() { IsChecked = true; }

        internal override void OnCheckedChanged(bool? value)
        {
            if (value != true) return;
            // uncheck the others of the group: same GroupName under the same top, or same parent when no name
            DependencyObject top = this;
            for (DependencyObject p = VisualTreeHelper.GetParent(top); p != null; p = VisualTreeHelper.GetParent(p)) top = p;
            List<RadioButton> all = new List<RadioButton>();
            Collect(top as UIElement, all);
            foreach (RadioButton r in all)
            {
                if (r == this || r.IsChecked != true) continue;
                bool same = string.IsNullOrEmpty(GroupName) ? (string.IsNullOrEmpty(r.GroupName) && r.Parent == Parent) : r.GroupName == GroupName;
                if (same) r.IsChecked = false;
            }
        }

        private static void Collect(UIElement e, List<RadioButton> into)
        {
            if (e == null) return;
            RadioButton r = e as RadioButton;
            if (r != null) into.Add(r);
            foreach (UIElement c in e.VisualChildren) Collect(c, into);
        }
    }

    [ContentProperty("Inlines")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata("", OnTextChanged));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextBlock), null);
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextBlock), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlock), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(TextBlock), null);
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextBlock), null);
        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register("LineHeight", typeof(double), typeof(TextBlock), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(TextBlock), null);
        private readonly InlineCollection _inlines;
        private bool _syncing;

        public TextBlock()
        {
            _inlines = new InlineCollection();
            _inlines.Changed = () => { if (_syncing) return; _syncing = true; try { Text = _inlines.PlainText; } finally { _syncing = false; } };
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public TextTrimming TextTrimming { get { return (TextTrimming)GetValue(TextTrimmingProperty); } set { SetValue(TextTrimmingProperty, value); } }
        public TextDecorationCollection TextDecorations { get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }
        public double LineHeight { get { return (double)GetValue(LineHeightProperty); } set { SetValue(LineHeightProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public InlineCollection Inlines { get { return _inlines; } }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlock t = (TextBlock)d;
            if (t._syncing) return;
            t._syncing = true;
            try { t._inlines.Clear(); if (!string.IsNullOrEmpty((string)e.NewValue)) t._inlines.Add(new Run { Text = (string)e.NewValue }); }
            finally { t._syncing = false; }
        }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", OnTextChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBox), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextBox), null);
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextBox), null);
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(TextBox), null);
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(TextBox), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        /// <summary>
        /// Plain fields here, with no range checks and no SelectionChanged event, whereas
        /// Silverlight's Select throws on a negative start or length and raises SelectionChanged
        /// when the selection moves.
        /// </summary>
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public string SelectedText
        {
            get { string t = Text; int s = Math.Min(SelectionStart, t.Length); return t.Substring(s, Math.Min(SelectionLength, t.Length - s)); }
            set { string t = Text; int s = Math.Min(SelectionStart, t.Length); Text = t.Substring(0, s) + value + t.Substring(Math.Min(t.Length, s + SelectionLength)); }
        }
        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; }
        public void SelectAll() { SelectionStart = 0; SelectionLength = Text.Length; }

        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox t = (TextBox)d;
            if (t.TextChanged != null) t.TextChanged(t, new TextChangedEventArgs { OriginalSource = t });
        }
    }

    public sealed class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata("", OnPasswordChanged));
        public static readonly DependencyProperty PasswordCharProperty = DependencyProperty.Register("PasswordChar", typeof(char), typeof(PasswordBox), new PropertyMetadata('●'));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordBox), null);
        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? ""); } }
        public char PasswordChar { get { return (char)GetValue(PasswordCharProperty); } set { SetValue(PasswordCharProperty, value); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        /// <summary>
        /// Does nothing here, whereas Silverlight selects all the characters in the box.
        /// </summary>
        public void SelectAll() { }
        public event RoutedEventHandler PasswordChanged;
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox p = (PasswordBox)d;
            if (p.PasswordChanged != null) p.PasswordChanged(p, new RoutedEventArgs { OriginalSource = p });
        }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        /// <summary>
        /// Neither event is ever raised here because no image is loaded, whereas Silverlight raises
        /// one of them once the source loads or fails.
        /// </summary>
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;
    }

    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewer), null);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), null);

        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty); }
        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility v) { element.SetValue(HorizontalScrollBarVisibilityProperty, v); }
        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty); }
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility v) { element.SetValue(VerticalScrollBarVisibilityProperty, v); }

        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } }
        public double ViewportWidth { get { return ActualWidth; } }
        public double ViewportHeight { get { return ActualHeight; } }
        public double ExtentWidth { get { FrameworkElement c = Content as FrameworkElement; return c == null ? 0 : c.ActualWidth; } }
        public double ExtentHeight { get { FrameworkElement c = Content as FrameworkElement; return c == null ? 0 : c.ActualHeight; } }
        public double ScrollableWidth { get { return Math.Max(0, ExtentWidth - ViewportWidth); } }
        public double ScrollableHeight { get { return Math.Max(0, ExtentHeight - ViewportHeight); } }
        /// <summary>
        /// Auto always gives Collapsed here, whereas Silverlight shows an Auto scroll bar whenever
        /// the content is larger than the viewport.
        /// </summary>
        public Visibility ComputedHorizontalScrollBarVisibility { get { return HorizontalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility ComputedVerticalScrollBarVisibility { get { return VerticalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed; } }

        public void ScrollToHorizontalOffset(double offset) { SetValue(HorizontalOffsetProperty, Math.Max(0, Math.Min(offset, ScrollableWidth))); }
        public void ScrollToVerticalOffset(double offset) { SetValue(VerticalOffsetProperty, Math.Max(0, Math.Min(offset, ScrollableHeight))); }
        /// <summary>
        /// Does nothing here, whereas Silverlight has the scroll data recomputed on the next layout
        /// pass.
        /// </summary>
        public void InvalidateScrollInfo() { }
    }

    public class ProgressBar : RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), null);
        public ProgressBar() { Maximum = 100; }
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }

    public class Slider : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Slider), new PropertyMetadata(Orientation.Horizontal));
        public Slider() { Maximum = 10; }
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
    }

    public class ToolTip : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ToolTip), new PropertyMetadata(false, OnIsOpenChanged));
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolTip t = (ToolTip)d;
            RoutedEventHandler h = (bool)e.NewValue ? t.Opened : t.Closed;
            if (h != null) h(t, new RoutedEventArgs());
        }
    }

    /// <summary>The pointer entering an element opens its tool tip (a ToolTip, else one showing the value) in a popup of
    /// its own; leaving the element closes it.</summary>
    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), new PropertyMetadata(OnToolTipChanged));
        private static readonly DependencyProperty ShownProperty = DependencyProperty.RegisterAttached("Shown", typeof(Popup), typeof(ToolTipService), null);
        public static object GetToolTip(DependencyObject element) { return element.GetValue(ToolTipProperty); }
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }

        private static void OnToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement u = d as UIElement;
            if (u == null) return;
            u.MouseEnter -= Open;
            u.MouseLeave -= Close;
            if (e.NewValue == null) return;
            u.MouseEnter += Open;
            u.MouseLeave += Close;
        }

        /// <summary>
        /// The tool tip opens at once on entry and stays open until the pointer leaves, whereas
        /// Silverlight waits for an initial delay and closes it after a set show time.
        /// </summary>
        private static void Open(object sender, MouseEventArgs e)
        {
            UIElement u = (UIElement)sender;
            if (u.GetValue(ShownProperty) != null) return;
            object value = GetToolTip(u);
            ToolTip tip = value as ToolTip ?? new ToolTip { Content = value };
            Popup p = new Popup { Child = tip };
            u.SetValue(ShownProperty, p);
            p.IsOpen = true;
            tip.IsOpen = true;
        }

        private static void Close(object sender, MouseEventArgs e)
        {
            UIElement u = (UIElement)sender;
            Popup p = u.GetValue(ShownProperty) as Popup;
            if (p == null) return;
            u.SetValue(ShownProperty, null);
            ((ToolTip)p.Child).IsOpen = false;
            p.IsOpen = false;
            p.Child = null;
        }
    }
}
