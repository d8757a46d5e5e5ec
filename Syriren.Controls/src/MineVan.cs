/*
 * Shows a popup for a content area when the mouse rests over it, and hides it once the mouse
 * leaves. Entering the template's content grid starts a static timer shared by every instance, and
 * the timer's tick opens the popup. A static reference to the last opened instance lets each open
 * first close any other instance's popup. When the popup opens, an invisible canvas the size of
 * the host is placed in the popup's back canvas, clipped to leave a hole over the grid and
 * transformed to line up with the host origin. Mouse moves on that canvas close the popup unless
 * this control or its grid is under the pointer, and a host resize also closes it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace Syriren.Controls
{
    /// <summary>
    /// The template supplies a hover grid, a popup and a back canvas. Each use of them is
    /// null-checked, so a template that lacks a part only turns off the behaviour that needs it.
    /// </summary>
    [TemplatePart(Name = ElementContentParentName, Type = typeof(Grid))]
    [TemplatePart(Name = ElementPopParentName, Type = typeof(Popup))]
    [TemplatePart(Name = ElementBackCanvasName, Type = typeof(Canvas))]
    public class MineVan : ContentControl
    {
        #region consts

        private const string ElementContentParentName = "ContentParent";
        private const string ElementPopParentName = "PopParent";
        private const string ElementBackCanvasName = "BackCanvas";

        #endregion

        #region fields

        private Popup ElementPopParent;
        private Canvas ElementBackCanvas;
        /// <summary>
        /// Shared by all instances, this holds the control whose popup opened most recently, so the
        /// next open can close it first. It is set only when a popup actually opens.
        /// </summary>
        private static MineVan _lastOpened;

        #endregion

        #region properties

        /// <summary>
        /// Returns or sets the content that will be displayed in Popup window.
        /// </summary>
        public object PopContent
        {
            get { return GetValue(PopContentProperty); }
            set { SetValue(PopContentProperty, value); }
        }

        /// <summary>
        /// This is the wait between the mouse entering the grid and the popup opening. The
        /// constructor sets it to 100 ms, and TimeSpan.Zero opens at once without the timer.
        /// </summary>
        public TimeSpan OpenDelay { get; set; }

        /// <summary>
        /// Returns or sets the DataTemplate that will be used to display Popup content.
        /// </summary>
        public DataTemplate PopContentTemplate
        {
            get { return (DataTemplate)GetValue(PopContentTemplateProperty); }
            set { SetValue(PopContentTemplateProperty, value); }
        }

        #endregion

        #region DPs

        /// <summary>
        /// Identifies the PopContent dependency property.
        /// </summary>
        public static readonly DependencyProperty PopContentProperty = DependencyProperty.Register("PopContent", typeof(object), typeof(MineVan), new PropertyMetadata(OnPopContentPropertyChanged));

        /// <summary>
        /// Identifies the PopContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PopContentTemplateProperty = DependencyProperty.Register("PopContentTemplate", typeof(DataTemplate), typeof(MineVan), new PropertyMetadata((PropertyChangedCallback)null));

        #endregion

        /// <summary>
        /// Initializes a new instance of the Syriren.Controls.MineVan class.
        /// </summary>
        public MineVan()
        {
            this.DefaultStyleKey = typeof(MineVan);
            this.OpenDelay = TimeSpan.FromMilliseconds(100);
            this.Loaded += new RoutedEventHandler(MineVan_Loaded);

        }

        void MineVan_Loaded(object sender, RoutedEventArgs e)
        {
            _content = Application.Current.Host.Content;
            // Removing the handler before adding it keeps repeated Loaded events from subscribing
            // twice.
            _content.Resized -= RootContent_Resized;
            _content.Resized += RootContent_Resized;
        }

        void RootContent_Resized(object sender, EventArgs e)
        {
            // The hit canvas is sized from the host only when the popup opens, so an open popup is
            // closed rather than kept with a canvas sized for the old host.
            this.CloseAndRaiseEvent();
        }

        private Grid _elementContentParent;

        /// <summary>
        /// Returns or sets the ContentParent used in the template that declares this control.
        /// </summary>
        private Grid ElementContentParent
        {
            get { return _elementContentParent; }
            set { _elementContentParent = value; }
        }

        #region Events

        /// <summary>
        /// Occurs when popup opens
        /// </summary>
        public event EventHandler Expanded;

        /// <summary>
        /// Occurs when popup closes
        /// </summary>
        public event EventHandler Collapsed;

        #endregion

        /// <summary>
        /// Returns or sets a value of horizontal PopContent alignment.
        /// </summary>
        public HorizontalAlignment HorizontalPopAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalPopAlignmentProperty); }
            set { SetValue(HorizontalPopAlignmentProperty, value); }
        }

        /// <summary>
        /// Returns or sets a value of vertical PopContent alignment.
        /// </summary>
        public VerticalAlignment VerticalPopAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalPopAlignmentProperty); }
            set { SetValue(VerticalPopAlignmentProperty, value); }
        }

        #region Horizontal and Vertical alignment DPs

        /// <summary>
        /// Identifies the HorizontalPopAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalPopAlignmentProperty = DependencyProperty.Register("HorizontalPopAlignment", typeof(HorizontalAlignment), typeof(MineVan), new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Identifies the VerticalPopAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalPopAlignmentProperty = DependencyProperty.Register("VerticalPopAlignment", typeof(VerticalAlignment), typeof(MineVan), new PropertyMetadata(VerticalAlignment.Bottom));

        #endregion

        private static void OnPopContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((MineVan)obj).OnPopContentChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when the PopContent property is changed.
        /// </summary>
        /// <param name="oldContent">The old value.</param>
        /// <param name="newContent">The new value.</param>
        protected void OnPopContentChanged(object oldContent, object newContent)
        {
           
        }

        /// <summary>
        /// Hides the popup content.
        /// </summary>
        public void Collapse()
        {
            CloseAndRaiseEvent();
        }

        /// <summary>
        /// Shows the popup content.
        /// </summary>
        public void Expand()
        {
            OpenAndRaiseEvent();
        }

        /// <summary>
        /// Is called when the application of a control template is required.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ElementPopParent = GetTemplateChild(ElementPopParentName) as Popup;
            ElementContentParent = GetTemplateChild(ElementContentParentName) as Grid;

            // Hovering is wired only when both the grid and the popup exist. The
            // detach-then-attach pattern keeps a re-applied template from doubling handlers on the
            // same element.
            if (ElementContentParent != null && ElementPopParent != null)
            {
                ElementContentParent.MouseEnter -= new MouseEventHandler(ContentParent_MouseEnter);
                ElementContentParent.MouseEnter += new MouseEventHandler(ContentParent_MouseEnter);
                
            }
            if (ElementPopParent != null)
            {
                ElementPopParent.Opened -= new EventHandler(ElementPopParent_Opened);
                ElementPopParent.Opened += new EventHandler(ElementPopParent_Opened);
                // In a design tool the popup is shown open, so its content is visible while
                // editing.
                if (DesignerProperties.IsInDesignTool)
                    ElementPopParent.IsOpen = true;
            }
            ElementBackCanvas = GetTemplateChild(ElementBackCanvasName) as Canvas;
            if (ElementBackCanvas != null)
            {
                ElementBackCanvas.MouseMove -= new MouseEventHandler(ElementBackCanvas_MouseMove);
                ElementBackCanvas.MouseMove += new MouseEventHandler(ElementBackCanvas_MouseMove);
            }
        }

        void ElementBackCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // The pointer is read in root coordinates, and every element under it is listed. If
            // this control or its grid is among them the popup stays open, otherwise it closes.
            var ar = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), Application.Current.RootVisual).ToList();
            foreach (var item in ar)
            {
                if (item == this || item == ElementContentParent)
                {
                    return;
                }
            }
            CloseAndRaiseEvent();
        }


        void ContentParent_MouseEnter(object sender, MouseEventArgs e)
        {
            // A zero delay skips the timer. Otherwise the single static timer is restarted, so
            // entering another instance within the delay cancels the first instance's pending
            // open.
            if (OpenDelay == TimeSpan.Zero)
                OpenAndRaiseEvent();
            else
            {
                _delayTimer.Stop();
                // This drops the previous pending handler, which may belong to another instance,
                // so only the latest hover opens.
                if (_lastHandler != null)
                {
                    _delayTimer.Tick -= _lastHandler;
                    _lastHandler = null;
                }
                _delayTimer.Interval = OpenDelay;
                // The stub stops the timer and detaches itself before opening, so each hover opens
                // at most once. With the 100 ms default, entering at t=0 opens at about t=100 ms
                // unless another enter restarts the timer.
                EventHandler tickStub = (o, args) =>
                {
                    _delayTimer.Stop();
                    _delayTimer.Tick -= _lastHandler;
                    _lastHandler = null;
                    
                    OpenAndRaiseEvent();
                    
                };
                _lastHandler = tickStub;
                _delayTimer.Tick += _lastHandler;
                _delayTimer.Start();
            }
        }

        void ElementPopParent_Opened(object sender, EventArgs e)
        {
            // All three template parts are needed to build the hit canvas.
            if (ElementPopParent != null && ElementBackCanvas != null && ElementContentParent != null)
            {
                // The popup's transform to the root is inverted and reused as the canvas's render
                // transform. This maps the canvas origin back onto the host origin, so the
                // canvas's local coordinates equal root coordinates.
                MatrixTransform mTransf = ElementPopParent.TransformToVisual(null) as MatrixTransform;

                Matrix matr = mTransf.Matrix;
                Matrix invertedMatrix;
                this.InvertMatrix(matr, out invertedMatrix);
                mTransf.Matrix = invertedMatrix;

                MatrixTransform cpTransf = ElementContentParent.TransformToVisual(null) as MatrixTransform;
                // The grid's top-left corner in root coordinates, together with its actual size,
                // gives the hole cut into the clip.
                Point cPPos = cpTransf.Transform(new Point(0, 0));

                Canvas cnv = CreateClippedCanvas(new Rect(cPPos, new Size(ElementContentParent.ActualWidth, ElementContentParent.ActualHeight)));
                cnv.Width = _content.ActualWidth;
                // The red fill gives the canvas a surface for mouse input, while Opacity 0 keeps
                // it invisible.
                cnv.Background = new SolidColorBrush(Colors.Red);
                cnv.Opacity = 0;
                cnv.Height = _content.ActualHeight;
                cnv.RenderTransform = mTransf;

                // Clearing first means each open leaves just one hit canvas in the back canvas.
                ElementBackCanvas.Children.Clear();
                ElementBackCanvas.Children.Add(cnv);
            }
        }

        /// <summary>
        /// Creates an inverted matrix
        /// </summary> 
        /// <returns>Returns false if matrix cannot be inverted.</returns>
        private bool InvertMatrix(Matrix matrix, out Matrix newOne)
        {
            // The 2x2 linear part is inverted by dividing its adjugate by the determinant, and the
            // offset is mapped through the result. A zero determinant returns false, with newOne
            // left as a new Matrix. Example: a pure shift with OffsetX 50 and OffsetY 20 has
            // determinant 1 and gives offsets -50 and -20. A uniform scale of 2 with OffsetX 10
            // has determinant 4 and gives M11 and M22 of 0.5 and OffsetX -5.
            newOne = new Matrix();
            double M = matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21;
            if (M == 0) return false;

            newOne.M11 = matrix.M22 / M;
            newOne.M12 = (-1 * matrix.M12) / M;
            newOne.M21 = (-1 * matrix.M21) / M;
            newOne.M22 = matrix.M11 / M;
            newOne.OffsetX = (matrix.OffsetY * matrix.M21 - matrix.OffsetX * matrix.M22) / M;
            newOne.OffsetY = (matrix.OffsetX * matrix.M12 - matrix.OffsetY * matrix.M11) / M;
            return true;
        }

        /// <summary>
        /// Creates a canvas with defined clip property, removing 
        /// processed a rectangle from an rectangle that define area of size control
        /// </summary>
        /// <param name="removeRect">The rectangle indicates the area that will not be processed</param>
        private Canvas CreateClippedCanvas(Rect removeRect)
        {
            // The outer rectangle spans the whole host. The clip is applied in the canvas's own
            // coordinates, which the inverse transform makes match root coordinates.
            Rect appliedRect = new Rect(0, 0, Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight);
            // Loading the canvas through XamlReader lets the path markup string be parsed into the
            // Clip geometry.
            var data = string.Format("Clip = \"{0}\"", PathDataFrom2Rect(appliedRect, removeRect));
            return XamlReader.Load("<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
                         + data
                         + "></Canvas>") as Canvas;
        }

        /// <summary>
        /// Gets rectangles values as string from rectangle parameters
        /// </summary>
        private string PathDataFrom2Rect(Rect rect1, Rect rect2)
        {
            // This writes two closed rectangle subpaths. An outer (0,0,800,600) and a hole
            // (100,50,200,30) give "M 0,0 h 800 v 600 H 0 Z M 100,50 h 200 v 30 H 100 Z", and path
            // markup's default even-odd fill makes the inner one a hole. The invariant culture
            // keeps decimal separators from becoming commas that would break the coordinate pairs.
            return String.Format(CultureInfo.InvariantCulture, "M {0},{1} h {2} v {3} H {0} Z M {4},{5} h {6} v {7} H {4} Z",
                                    rect1.Left, rect1.Top, rect1.Width, rect1.Height,
                                    rect2.Left, rect2.Top, rect2.Width, rect2.Height);
        }

        private void OpenAndRaiseEvent()
        {
            // Only one popup is open across instances at a time. Another instance's open popup is
            // closed, raising its Collapsed, before this one opens.
            if (_lastOpened != null && _lastOpened != this && _lastOpened.ElementPopParent != null)
            {
                if (_lastOpened.ElementPopParent.IsOpen)
                {
                    _lastOpened.CloseAndRaiseEvent();
                }
            }
            // Nothing happens if the popup is already open or the template gave no popup, so
            // repeated hovers raise Expanded once per open.
            if (ElementPopParent != null && !ElementPopParent.IsOpen)
            {
                _lastOpened = this;
                ElementPopParent.IsOpen = true;
                if (Expanded != null)
                    Expanded(this, EventArgs.Empty);
            }
        }

        private void CloseAndRaiseEvent()
        {
            // Collapsed is raised only on a real change from open to closed. Resize, mouse-move
            // and Collapse calls on a closed popup are therefore silent.
            if (ElementPopParent != null && ElementPopParent.IsOpen)
            {
                ElementPopParent.IsOpen = false;
                if (Collapsed != null)
                    Collapsed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// One timer and one pending handler are shared by all instances, so at most one delayed
        /// open is pending at any time.
        /// </summary>
        public static DispatcherTimer _delayTimer = new DispatcherTimer();
        private static EventHandler _lastHandler;
        /// <summary>
        /// This is set in the Loaded handler and read when the popup opens, to size the hit canvas.
        /// </summary>
        private System.Windows.Interop.Content _content;

    }
}
