// Silverlight stand-in: System.Windows.Controls.ChildWindow (Silverlight SDK, System.Windows.Controls.dll). Not
// Silverlight's code: Show opens a Popup holding the window (so it joins the live tree and Loaded fires); Close raises
// Closing (cancelable), closes the Popup and raises Closed.
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), null);
        public static readonly DependencyProperty HasCloseButtonProperty = DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true));
        /// <summary>
        /// OverlayBrush and OverlayOpacity are only stored in this stub, and nothing is drawn
        /// behind the window. Silverlight's ChildWindow uses them to dim the page while the window
        /// is open.
        /// </summary>
        public static readonly DependencyProperty OverlayBrushProperty = DependencyProperty.Register("OverlayBrush", typeof(Brush), typeof(ChildWindow), null);
        public static readonly DependencyProperty OverlayOpacityProperty = DependencyProperty.Register("OverlayOpacity", typeof(double), typeof(ChildWindow), new PropertyMetadata(1.0));
        private Popup _popup;
        private bool? _dialogResult;

        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public bool HasCloseButton { get { return (bool)GetValue(HasCloseButtonProperty); } set { SetValue(HasCloseButtonProperty, value); } }
        public Brush OverlayBrush { get { return (Brush)GetValue(OverlayBrushProperty); } set { SetValue(OverlayBrushProperty, value); } }
        public double OverlayOpacity { get { return (double)GetValue(OverlayOpacityProperty); } set { SetValue(OverlayOpacityProperty, value); } }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; if (_popup != null && _popup.IsOpen) Close(); }
        }

        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;

        public void Show()
        {
            if (_popup == null) _popup = new Popup { Child = this };
            _popup.IsOpen = true;
        }

        public void Close()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel) { _dialogResult = null; return; }
            if (_popup != null) _popup.IsOpen = false;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosing(CancelEventArgs e) { if (Closing != null) Closing(this, e); }
        protected virtual void OnClosed(EventArgs e) { if (Closed != null) Closed(this, e); }
    }
}
