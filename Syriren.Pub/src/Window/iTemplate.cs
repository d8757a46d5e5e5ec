/*
 * Base class for window templates. It is a UserControl that holds references to the parts of a
 * window: body, header, content grid, modal mask, standard buttons, title, icon and the show, hide
 * and close storyboards. A derived template fills these slots in its constructor. The properties
 * only store references and start out null. Active is the one piece of behavior: it switches the
 * header variant and the mask for the window's activation state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Window
{
    public class ITemplate:UserControl
    {       
        /// <summary>
        /// Two alternative headers; Active shows exactly one of them at a time.
        /// </summary>
        public FrameworkElement ActiveHeader;
        public FrameworkElement NoActiveheader;        
        private FrameworkElement _body;
        private FrameworkElement _titleBar;
        public FrameworkElement Body
        {
            get { return _body; }
            set { _body = value; }
        }
        public FrameworkElement Header
        {
            get
            {
                return _titleBar;
            }
            set
            {
                _titleBar = value;
            }
        }
        private Grid _content;
        public Grid Container
        {
            get { return _content; }
            set { _content = value; }
        }
        private Grid _mask;
        /// <summary>
        /// Mask shown over the window while one of its child windows is active.
        /// </summary>
        public Grid MaskGrid
        {
            get { return _mask; }
            set { _mask = value; }
        }
        private Button _minB;
        public Button MinButton
        {
            get { return _minB; }
            set
            {
                _minB = value;
            }
        }
        private Button _maxB;
        public Button MaxButton
        {
            get { return _maxB; }
            set
            {
                _maxB = value;
            }
        }
        private Button _closeB;
        public Button CloseButton
        {
            get { return _closeB; }
            set
            {
                _closeB = value;
            }
        }
        private Button _ok;
        public Button OkButton
        {
            get { return _ok; }
            set
            {
                _ok = value;                
            }
        }
        private Button _shortcutButton;
        public Button ShortcutButton
        {
            get { return _shortcutButton; }
            set
            {
                _shortcutButton = value;
            }
        }
        private Button _cancel;
        public Button CancelButton
        {
            get { return _cancel; }
            set
            {
                _cancel = value;                
            }
        }
        private Storyboard _uiShow;       
        /// <summary>
        /// The storyboards are only stored here; running them is left to the code that uses the
        /// template.
        /// </summary>
        public Storyboard UIShowDo
        {
            set
            {
                _uiShow = value;
            }
            get
            {
                return _uiShow;
            }
        }
        private Storyboard _uiHide;
        public Storyboard UIHideDo
        {
            set
            {
                _uiHide = value;
            }
            get
            {
                return _uiHide;
            }
        }
        private Storyboard _uiClose;
        public Storyboard UICloseDo
        {
            set
            {
                _uiClose = value;
            }
            get
            {
                return _uiClose;
            }
        }
        private TextBlock _title;
        public TextBlock Title
        {
            get { return _title; }
            set
            {
                _title = value;
                return;                
            }
        }
        private Image _icon;
        public Image Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
            }
        }
        private FrameworkElement _sizeChange;
        public FrameworkElement SizeChangeButton
        {
            get { return _sizeChange; }
            set
            {
                _sizeChange = value;
            }
        }
        /// <summary>
        /// IsActive shows the active header and hides the mask; ChildIsActive shows the inactive
        /// header and the mask; any other status shows the inactive header and leaves the mask
        /// unchanged. ActiveHeader, NoActiveheader and MaskGrid must already be assigned, or this
        /// throws.
        /// </summary>
        public void Active(WindowStatus active)
        {            
            var isA = active == WindowStatus.IsActive;
            ActiveHeader.Visibility = isA?Visibility.Visible:Visibility.Collapsed;
            NoActiveheader.Visibility = !isA ? Visibility.Visible : Visibility.Collapsed;
            if (active == WindowStatus.ChildIsActive) MaskGrid.Visibility = Visibility.Visible;
            else if (isA) MaskGrid.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Leaves every slot null; the derived template must assign them before Active is called.
        /// </summary>
        public ITemplate()
        {            
        }
    }
}
