/*
 * Mouse-driven drag and drop for FrameworkElements: RegisterElement hooks the mouse handlers on
 * draggable elements, and RegisterTarget flags drop targets through the IsDragTarget attached
 * property. A press captures the mouse and records the start point. A move past the squared
 * threshold starts the drag, raises DragStart and starts a shared 200 ms timer. Later moves shift
 * a TranslateTransform on either a DragCopy shown in a popup or the element itself. Each timer
 * tick hit-tests the last pointer position to raise enter and out notices. Release resets all
 * state first, then hit-tests for drop targets and raises DragDrop and DragFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Syriren.Log;

namespace Syriren
{
    public class DragHelper
    {
        #region Constants
        /// <summary>
        /// Compared with a squared distance, so no square root is taken: a move of (3,4) gives
        /// 9+16=25, which is not below 25, so dragging starts at 5 units.
        /// </summary>
        private const double DefaultDragStartSquared = 25;
        #endregion

        #region Attached Properties
        /// <summary>
        /// Only elements with this set to true are considered by the hover hit test and by the drop
        /// hit test.
        /// </summary>
        public static readonly DependencyProperty IsDragTargetProperty =
            DependencyProperty.RegisterAttached("IsDragTarget", typeof(bool), typeof(DragHelper), new PropertyMetadata(false));

        /// <summary>
        /// Normal opens the DragCopy popup at the element's top-left corner; any other value opens
        /// it 10 units up and left of the pointer.
        /// </summary>
        public static readonly DependencyProperty DragStartPositionProperty =
            DependencyProperty.RegisterAttached("DragStartPosition", typeof(DragStartPosition), typeof(DragHelper), new PropertyMetadata(DragStartPosition.Normal));

        /// <summary>
        /// Read from the dragged element on each move until dragging starts, so each element can
        /// have its own threshold.
        /// </summary>
        public static readonly DependencyProperty DragStartSquaredProperty =
            DependencyProperty.RegisterAttached("DragStartSquared", typeof(double), typeof(DragHelper), new PropertyMetadata(DefaultDragStartSquared));
        #endregion

        #region Events
        /// <summary>
        /// Raised only when the element's own IDragElement.OnDragStart left the args unhandled; the
        /// same rule applies to the other four events.
        /// </summary>
        public event EventHandler<DragStartEventArgs> DragStart;
        public event EventHandler<DragDropEventArgs> DragDrop;
        public event EventHandler<DragDropEventArgs> DragFinished;
        public event EventHandler<DragEventArgs> DragEnter;
        public event EventHandler<DragEventArgs> DragOut;
        #endregion

        #region Readonly properties
        /// <summary>
        /// Null until the first move after the threshold is passed, then either the IDragElement's
        /// DragCopy or the dragged element itself; cleared on reset.
        /// </summary>
        public FrameworkElement MovingElement
        {
            get { return _movingElement; }
        }

        #endregion

        #region State Process
        /// <summary>
        /// True from a successful press until ResetAndReleaseMouse; move and up handlers do nothing
        /// without it.
        /// </summary>
        bool _mouseDown;
        bool _dragging;
        bool _mouseCaptured;
        /// <summary>
        /// Root-relative pointer position: the press point until dragging starts, then the position
        /// of the latest move, which the timer hit-tests.
        /// </summary>
        Point _lastPos;
        MouseEventArgs _lastDragMouseEventArgs;
        FrameworkElement _draggingElement;
        FrameworkElement _movingElement;
        /// <summary>
        /// Taken from DragStartEventArgs.StartTag and copied into every enter, out and drop args of
        /// the same drag.
        /// </summary>
        object _startTag = null;
        /// <summary>
        /// Static, so all instances share one timer; its Tick handler belongs to whichever instance
        /// constructed it first.
        /// </summary>
        static DispatcherTimer _hitTestTimer;
        /// <summary>
        /// Static target currently hovered; UpdateDragOverState reads it, so it must be set before
        /// an enter and cleared only after an out.
        /// </summary>
        static FrameworkElement _lastDragOverElement;
        Brush _background;
        Brush _oldbackground;
        #endregion

        #region Public Global State
        /// <summary>
        /// Set to MouseDown after capture, Dragging once the threshold is passed, and None on
        /// reset.
        /// </summary>
        public static DragState State;
        #endregion

        #region Instance
        static DragHelper _current = null;

        /// <summary>
        /// Created on first access; separate instances can still be made with the public
        /// constructor.
        /// </summary>
        public static DragHelper Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new DragHelper();
                }
                return _current;
            }
        }
        #endregion

        #region Constructors

        public DragHelper()
        {
            // Only the first constructed instance creates the timer, so later instances reuse it.
            if (_hitTestTimer == null)
            {
                _hitTestTimer = new DispatcherTimer();
                _hitTestTimer.Interval = TimeSpan.FromMilliseconds(200);
                _hitTestTimer.Tick += HitTestTimer_Tick;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Hosts the DragCopy of an IDragElement during a drag; this instance only opens and closes
        /// it.
        /// </summary>
        Popup _popup = new Popup();

        /// <summary>
        /// A null brush stores a red brush with alpha 64 of 255, so roughly a quarter opaque.
        /// </summary>
        public void SetDrgOverBackground(Brush brush)
        {
            if (brush == null)
            {
                _background = new SolidColorBrush(Color.FromArgb(64, 255, 0, 0));
            }
            else
            {
                _background = brush;
            }
        }
        #endregion

        #region Timer
        void HitTestTimer_Tick(object sender, EventArgs e)
        {
            // Ticks only matter while a drag is in progress; the timer keeps running between press
            // and reset.
            if (_mouseDown)
            {
                if (_dragging)
                {
                    // Hit-tests the last move position in root coordinates against the whole
                    // application visual.
                    List<UIElement> frameworkElementCollection = VisualTreeHelper.FindElementsInHostCoordinates(
                        _lastPos,
                        Application.Current.RootVisual) as List<UIElement>;

                    LogHelper.Log(String.Format("[HitTest] total: {0}", frameworkElementCollection.Count), LogType.Info, LogLevel.Verbose);

                    if (frameworkElementCollection != null)
                    {

                        // The first target that is already hovered ends the tick with no notice. A
                        // new target gets an out for the old one and an enter for itself; if that
                        // enter stays unhandled the loop goes on. For example, with targets A then
                        // B under the pointer and none hovered, A gets enter, is unhandled, then
                        // B's turn sends out to A and enter to B.
                        foreach (FrameworkElement fe in frameworkElementCollection)
                        {
                            if (fe == _draggingElement) //shoud not be self
                            {
                                //nothing to do 
                            }
                            else if ((bool)fe.GetValue(IsDragTargetProperty))
                            {
                                DragEventArgs args = new DragEventArgs(
                                    _lastPos,
                                    _draggingElement,
                                    fe,
                                    _startTag);

                                // Reaching this branch with the same target means hover has not
                                // changed, so the return below skips all notices.
                                if (_lastDragOverElement != fe)
                                {
                                    if (_lastDragOverElement != null)
                                    {
                                        // The interface call inside goes to _lastDragOverElement,
                                        // not to the element passed in. So the old target gets the
                                        // out call here, with its own args naming the old element.
                                        UpdateDragOverState(
                                            false,
                                            _draggingElement,
                                            new DragEventArgs(
                                                _lastPos,
                                                _draggingElement,
                                                _lastDragOverElement,
                                                _startTag));
                                    }

                                    // Must be assigned before the enter call, because
                                    // UpdateDragOverState sends to this field, not to its fe
                                    // argument.
                                    _lastDragOverElement = fe;

                                    if (_lastDragOverElement != null)
                                    {
                                        UpdateDragOverState(
                                            true,
                                            _draggingElement,
                                            args);
                                    }

                                    // An unhandled enter lets the next target further down the hit
                                    // list take over the hover.
                                    if (!args.Handled)
                                    {
                                        continue;
                                    }
                                }


                                return;
                            }
                        }

                        // Runs only when no target caused a return; if the pointer has left the
                        // hovered element it gets an out and hover is cleared.
                        if (_lastDragOverElement != null && !frameworkElementCollection.Contains(_lastDragOverElement))
                        {
                            DragEventArgs args = new DragEventArgs(
                                    _lastPos,
                                    _draggingElement,
                                    _lastDragOverElement,
                                    _startTag);

                            UpdateDragOverState(
                                false,
                                _draggingElement,
                                args);

                            // Cleared after the out call so UpdateDragOverState still reaches the
                            // old element.
                            _lastDragOverElement = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The element's own IDragTarget handler runs first; the public DragEnter or DragOut event
        /// is raised only if that handler left Handled false.
        /// </summary>
        private void UpdateDragOverState(
            bool isOver,
            FrameworkElement fe,
            DragEventArgs e)
        {
            LogHelper.Log(String.Format("[{0}] Last Position :{1}", isOver ? "DragOver" : "DragOut", _lastPos.ToString()), LogType.Info, LogLevel.Debug);

            IDragTarget dt = _lastDragOverElement as IDragTarget;
            if (dt != null)
            {
                if (isOver)
                    dt.OnDragEnter(e);
                else
                    dt.OnDragOut(e);
            }


            if (!e.Handled)
            {
                if (isOver)
                {
                    if (DragEnter != null)
                        DragEnter(this, e);
                }
                else
                {
                    if (DragOut != null)
                        DragOut(this, e);
                }
            }

        }
        #endregion

        #region Element Register
        public void RegisterElement(FrameworkElement element)
        {
            RegisterElement(element, DragStartPosition.Normal);
        }

        /// <summary>
        /// Detaching before attaching keeps repeated registration from adding duplicate handlers,
        /// so each mouse event runs once per element.
        /// </summary>
        public void RegisterElement(FrameworkElement element, DragStartPosition dragStartPostion)
        {
            if (element != null)
            {
                // Register for events
                element.MouseLeftButtonDown -= element_MouseLeftButtonDown;
                element.MouseLeftButtonDown += element_MouseLeftButtonDown;

                element.MouseMove -= element_MouseMove;
                element.MouseMove += element_MouseMove;

                element.MouseLeftButtonUp -= element_MouseLeftButtonUp;
                element.MouseLeftButtonUp += element_MouseLeftButtonUp;

                // Register some of the optional attached properties
                if (dragStartPostion != DragStartPosition.Normal)
                {
                    element.SetValue(DragStartPositionProperty, dragStartPostion);
                }
            }
        }

        /// <summary>
        /// Nothing in this class sets the flag back to false.
        /// </summary>
        public void RegisterTarget(FrameworkElement target)
        {
            if (target != null)
            {
                target.SetValue(IsDragTargetProperty, true);
            }
        }

        public delegate void AdvancedRegisterCallback(
            MouseButtonEventHandler MouseDownHandler,
            MouseEventHandler MouseMoveHandler,
            MouseButtonEventHandler MouseUpHandler);

        /// <summary>
        /// Hands the three mouse handlers to the caller to attach as it needs; the element is only
        /// checked for null. The handlers treat the event sender as the dragged element.
        /// </summary>
        public void AdvancedRegister(FrameworkElement element, AdvancedRegisterCallback callback)
        {
            if (element != null)
            {
                callback(element_MouseLeftButtonDown, element_MouseMove, element_MouseLeftButtonUp);
            }
        }
        #endregion

        #region Element Mouse Events
        void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
            // Position relative to the root, the same space as the hit tests and the popup
            // offsets.
            _lastPos = e.GetPosition(null);
            var element = sender as FrameworkElement;
            _draggingElement = element;
            // Any RenderTransform that is not a TranslateTransform is replaced, and an existing
            // translation is zeroed so the move deltas start from the element's layout position.
            TranslateTransform translate = element.RenderTransform as TranslateTransform;
            if (translate == null)
            {
                element.RenderTransform = new TranslateTransform();
            }
            else
            {
                translate.X = translate.Y = 0;
            }

            // Guards against a second press while the capture from an earlier press is still held.
            if (!_mouseCaptured)
            {
                MouseEventHandler hold = null;
                // Removes itself on the first LostMouseCapture and resets the drag, so losing
                // capture from outside ends the drag.
                hold = (d, ev) =>
                           {
                               ((sender as FrameworkElement)).LostMouseCapture -= hold;
                               ResetAndReleaseMouse(element);
                           };

                element.LostMouseCapture += hold;


                // On a failed capture the drag is reset and the event is left unhandled.
                if (!element.CaptureMouse())
                {
                    LogHelper.Log("CaptureMouse Failed", LogType.Error, LogLevel.Verbose);
                    ResetAndReleaseMouse(element);
                    return;
                }
                _mouseCaptured = true;
                State = DragState.MouseDown;
            }
            // Marked handled so the press does not also reach elements further up the tree.
            e.Handled = true;
        }

        void element_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown)
            {
                FrameworkElement element = sender as FrameworkElement;

                // Only the element that got the press moves; moves routed from other registered
                // elements are ignored.
                if (element == _draggingElement)
                {
                    Point pos = e.GetPosition(null);
                    if (!_dragging)
                    {
                        // Check that minimum distance has been reached
                        double x = pos.X - _lastPos.X;
                        double y = pos.Y - _lastPos.Y;
                        double distanceSquared = x * x + y * y;
                        double dragStartSquared = (double)element.GetValue(DragStartSquaredProperty);
                        if (distanceSquared < dragStartSquared)
                        {
                            return;
                        }
                        State = DragState.Dragging;

                        _dragging = true;
                        DragStartEventArgs args = new DragStartEventArgs(
                            element, null, e.GetPosition(element));

                        // StartTag is read right after OnDragStart and before the DragStart event
                        // is raised.
                        if (element is IDragElement)
                            (element as IDragElement).OnDragStart(args);

                        _startTag = args.StartTag;

                        if (!args.Handled)
                        {
                            if (DragStart != null)
                                DragStart(this, args);
                        }

                        LogHelper.Log(String.Format("Drag Start: {0}", e.GetPosition(null).ToString()), LogType.Info);


                        // Checked after both the element and event handlers, so either can cancel;
                        // the reset releases capture and leaves the timer stopped.
                        if (args.CancelDragging)
                        {
                            LogHelper.Log("User Cancel Dragging", LogType.Info);
                            ResetAndReleaseMouse(element);
                            return;
                        }

                        _hitTestTimer.Start();
                    }

                    // First move of a drag: pick and place the moving element, then return without
                    // translating. With a press at (100,100) and this move at (104,103), _lastPos
                    // becomes (104,103); a next move to (110,103) adds 6 to X.
                    if (_movingElement == null)
                    {
                        if (element is IDragElement)
                        {
                            _movingElement = (element as IDragElement).DragCopy;

                            Point pt;
                            if ((DragStartPosition)element.GetValue(DragStartPositionProperty) == DragStartPosition.Normal)
                            {
                                // Maps the element's origin into root coordinates so the copy
                                // opens exactly over it.
                                GeneralTransform trans = element.TransformToVisual(null);
                                pt = trans.Transform(new Point(0, 0));
                            }
                            else
                            {
                                pt = new Point(pos.X - 10, pos.Y - 10);
                            }

                            _popup.HorizontalOffset = pt.X;
                            _popup.VerticalOffset = pt.Y;
                            this._popup.Child = _movingElement;
                            this._popup.IsOpen = true;

                        }
                        else
                            _movingElement = _draggingElement;

                        TranslateTransform translate = _movingElement.RenderTransform as TranslateTransform;

                        if (translate == null)
                        {
                            _movingElement.RenderTransform = new TranslateTransform();
                        }
                        else
                        {
                            translate.X = translate.Y = 0;
                        }

                        _lastPos = pos;

                        return;
                    }

                    // Relies on the TranslateTransform set up on the first move; each move adds
                    // the root-space delta since the previous one.
                    TranslateTransform trans1 = _movingElement.RenderTransform as TranslateTransform;
                    trans1.X += (pos.X - _lastPos.X);
                    trans1.Y += (pos.Y - _lastPos.Y);

                    _lastPos = pos;
                    _lastDragMouseEventArgs = e;
                }
            }
        }

        void element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseDown)
            {
                FrameworkElement element = sender as FrameworkElement;

                // Saved because ResetAndReleaseMouse clears _dragging before the drop logic runs.
                bool dragging = _dragging;
                // The reset sends an out to the hovered target and closes the popup before any
                // drop notice.
                ResetAndReleaseMouse(element);

                if (dragging)
                {
                    DragDropEventArgs args = null;
                    Point pos = e.GetPosition(null);
                    // Hit-tests the release point, not the last timer position.
                    List<UIElement> frameworkElementCollection = VisualTreeHelper.FindElementsInHostCoordinates(pos, Application.Current.RootVisual) as List<UIElement>;
                    LogHelper.Log("[HitTest]", LogType.Info, LogLevel.Verbose);
                    if (frameworkElementCollection != null)
                    {
                        // Each target in hit order gets its own args until one sets Handled.
                        foreach (FrameworkElement fe in frameworkElementCollection)
                        {
                            if (fe == element) //shoud not be self
                            {
                                //nothing to do 
                            }
                            else if ((bool)fe.GetValue(IsDragTargetProperty))
                            {
                                args = new DragDropEventArgs(
                                    element,
                                    _startTag,
                                    fe,
                                    e.GetPosition(fe));

                                // Cleared after the first target's args are built, so any later
                                // target in the same drop gets a null tag.
                                _startTag = null;

                                if (fe is IDragTarget)
                                    (fe as IDragTarget).OnDragDrop(args);

                                if (!args.Handled)
                                {
                                    if (DragDrop != null)
                                        DragDrop(this, args);
                                }

                                LogHelper.Log(String.Format("Drag Drop"), LogType.Info, LogLevel.Verbose);

                                if (args.Handled)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // DragFinished is only raised for IDragElement elements. It reuses the last
                    // drop args, or when no target was hit, new args with a null target and a
                    // root-relative position.
                    if (element is IDragElement)
                    {
                        if (args == null)
                            args = new DragDropEventArgs(
                                element,
                                _startTag,
                                null,
                                e.GetPosition(null));

                        // Reset so a drop target's Handled does not suppress OnDragFinished or the
                        // DragFinished event.
                        args.Handled = false;
                        (element as IDragElement).OnDragFinished(args);

                        if (!args.Handled)
                        {
                            if (DragFinished != null)
                                DragFinished(this, args);
                        }
                    }

                }
            }

            // Always set handled to true if it is part of a drag operation
            e.Handled = true;
        }
        #endregion

        #region Private Method
        void ResetAndReleaseMouse(FrameworkElement element)
        {
            // Stopping the timer first keeps a tick from hit-testing while state is being cleared.
            _hitTestTimer.Stop();

            // The out goes to the hovered target before the field is cleared.
            if (_lastDragOverElement != null)
            {
                DragEventArgs args = new DragEventArgs(_lastPos,
                                                              _draggingElement,
                                                              _lastDragOverElement, _startTag);

                UpdateDragOverState(
                    false, _lastDragOverElement, args);

                _lastDragOverElement = null;
            }

            _mouseDown = false;
            _draggingElement = null;
            _movingElement = null;
            _dragging = false;
            // Releases capture from the element passed in, which callers take from the event
            // sender.
            element.ReleaseMouseCapture();
            _mouseCaptured = false;
            State = DragState.None;

            this._popup.Child = null;
            this._popup.IsOpen = false;

            // Snaps the dragged element back to its layout position; a DragCopy's translation is
            // zeroed when it is next used.
            TranslateTransform translate = element.RenderTransform as TranslateTransform;
            if (translate != null)
                translate.X = translate.Y = 0;
        }
        #endregion
    }
}
