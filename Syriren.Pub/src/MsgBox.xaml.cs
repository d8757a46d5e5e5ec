/*
 * Shows messages in a popup over the Silverlight root visual. Show either builds a new box, which
 * registers under its group key, centers itself with a cascading offset and starts a 100 ms
 * countdown, or appends the message to the open box of that group and extends its countdown. At
 * zero the box fades out; closing removes it from the group table, decrements the shared open-box
 * count and raises Closed once. Clicking the box stops auto-closing, so it stays until closed
 * explicitly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Threading;
namespace Syriren
{
    public partial class MsgBox : UserControl
    {
        private static readonly int DefaultTimeLeft = 2000;
        private static readonly int TickTime = 100;

        /// <summary>
        /// Maps a group key to its open box; the constructor adds the entry and the first close
        /// removes it, so later calls with that key build a new box.
        /// </summary>
        private static Dictionary<string, MsgBox> _groups = new Dictionary<string, MsgBox>();
        private static int _totalCount;

        private int _timeLeft;
        private DispatcherTimer _tmr;
        private Popup _popup;
        /// <summary>
        /// _closePending blocks another OnClose while a fade runs; _closed makes the close
        /// bookkeeping run only once per box.
        /// </summary>
        private bool _closePending;
        private bool _closed;
        private string _group;
        private Syriren.Log.MoveManager _moveManager;
        public int TimeLeft
        {
            get
            {
                return _timeLeft;
            }
            set
            {
                if (_timeLeft != value)
                {
                    _timeLeft = value;
                    //Update the progress bar
                    pbLife.Value = _timeLeft;
                }
            }
        }
        private bool AutoClose
        {
            get;
            set;
        }

        /// <summary>
        /// Occurs when this Toast has been closed.
        /// </summary>
        public event EventHandler Closed;
        private ObservableCollection<MsgBoxItem> _list;
        public static void Info(string message)
        {
            Show(message, Log.LogType.Event, 1500, null, null);
        }

        public static void Error(string message)
        {
            Show(message, Log.LogType.Error, 1500, null, null);
        }

        public static void Info(string message, string group)
        {
            Show(message, Log.LogType.Event, 2000, group, null);
        }

        public static void Error(string message, string group)
        {
            Show(message, Log.LogType.Error, 3000, group, null);
        }
        /// <param name="msLifeTime">若为0或-1， 则永久有效</param>
        public static void Show(string message, Log.LogType type, int msLifeTime, string group, EventHandler closeCB)
        {
            MsgBox box = null;
            // A null or empty group always gets its own box; a known group reuses its box.
            if (string.IsNullOrEmpty(group) || !_groups.ContainsKey(group))
            {
                box = new MsgBox(message, type, msLifeTime, group);
                box.Show();
            }
            else
            {
                box = _groups[group];
                _groups[group].AddMsg(message, type, msLifeTime);
            }

            if (closeCB != null)
            {
                // Removing before adding keeps one callback from being subscribed twice when
                // several Show calls target the same group box.
                box.Closed -= closeCB;
                box.Closed += closeCB;
            }
        }

        /// <summary>
        /// 关闭分组消息
        /// </summary>
        public static void Close(string group)
        {
            if (_groups.ContainsKey(group))
            {
                _groups[group].OnClose(false);
            }
        }

        private MsgBox(string message, Log.LogType type, int msLifeTime, string group)
        {
            InitializeComponent();
            MouseWheelHelper.AddClient(this.lbItems);
            MouseWheelHelper.AddClient(this.scroll);
            this.lbItems.ItemsSource = null;
            this.Effect = new DropShadowEffect();
            Loaded += new RoutedEventHandler(MsgBox_Loaded);
            // Only 0 and -1 mean permanent; any other value, negative included, counts down, so -5
            // closes on the first tick (-5 - 100 <= 0).
            AutoClose = msLifeTime != 0 && msLifeTime != -1 ? true : false;  //若为0或-1,则永久有效
            if (AutoClose)
            {
                this.pbLife.Maximum = msLifeTime;
                this.TimeLeft = msLifeTime;
            }
            else
            {
                this.pbLife.Maximum = 1;
                this.pbLife.Value = 1;
            }

            _tmr = new DispatcherTimer();
            _tmr.Interval = TimeSpan.FromMilliseconds(TickTime);
            _tmr.Tick += new EventHandler(Timer_Tick);

            _list = new ObservableCollection<MsgBoxItem>();
            MsgBoxItem item = new MsgBoxItem(message, type);
            _list.Add(item);
            this.lbItems.ItemsSource = _list;

            _group = group;

            if (!string.IsNullOrEmpty(group))
            {
                _groups[group] = this;
            }
            _totalCount++;
            _popup = new Popup();
            // The popup joins the root's children only when the root visual is a Grid; Show opens
            // it either way.
            UIElement root = Application.Current.RootVisual;
            if (root is Grid)
                (root as Grid).Children.Add(_popup);

            _popup.Child = this;
            FadeOut.Completed += new EventHandler(FadeOut_Completed);
            _moveManager = new Syriren.Log.MoveManager(this.LayoutRoot);
            _moveManager.ValidatePosition = CheckNewPosition;
        }

        /// <summary>
        /// Accepts a move when at least one of two points, 20 px in from the box's left and right
        /// edges and 20 px below its top, shifted by the translation and popup offset, stays inside
        /// the host content, so the box cannot leave the screen entirely; it is wired as the move
        /// manager's ValidatePosition.
        /// </summary>
        private bool CheckNewPosition(double transX, double transY)
        {
            Point orginalPoint1 = new Point(20, 20);
            Point orginalPoint2 = new Point(this.ActualWidth - 20, 20);
            double width = Application.Current.Host.Content.ActualWidth;
            double height = Application.Current.Host.Content.ActualHeight;

            double currentLeftTopX = orginalPoint1.X + transX + _popup.HorizontalOffset;
            double currentLeftTopY = orginalPoint1.Y + transY + _popup.VerticalOffset;
            double currentRightTopX = orginalPoint2.X + transX + _popup.HorizontalOffset;
            double currentRightTopY = orginalPoint2.Y + transY + _popup.VerticalOffset;
            if ((currentLeftTopX >= 0 && currentLeftTopX <= width && currentLeftTopY > 0 && currentLeftTopY <= height)
                || (currentRightTopX >= 0 && currentRightTopX <= width && currentRightTopY > 0 && currentRightTopY <= height))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Descends from the root visual through first children until it meets a Grid; any
        /// exception during the walk gives null.
        /// </summary>
        private Grid GetFirstGrid()
        {
            DependencyObject obj = Application.Current.RootVisual;
            try
            {
                while (obj != null && !(obj is Grid))
                    obj = MyVisualTreeHelper.GetVisualChildren(obj)[0];
            }
            catch
            {
                obj = null;
            }
            return obj as Grid;
        }
        #region Event Handlers

        private void MsgBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_loaded)
            {
                _loaded = true;
            }
        }
        private void FadeOut_Completed(object sender, EventArgs e)
        {
            // Hides the popup only while AutoClose still holds; clearing _closePending lets a
            // later close start again.
            if (AutoClose)
            {
                _popup.IsOpen = false;
            }
            _closePending = false;
        }

        #endregion

        private void Show()
        {
            double rw = Application.Current.Host.Content.ActualWidth;
            double rh = Application.Current.Host.Content.ActualHeight;
            // Centers the box and shifts it 20 px right and down per open box, the count already
            // including this one: 800 px wide content, a 300 px box and _totalCount 1 give (800 -
            // 300) / 2 + 20 = 270.
            _popup.HorizontalOffset = (rw - this.Width) / 2 + _totalCount * 20;
            _popup.VerticalOffset = (rh - this.Height) / 2 + _totalCount * 20;
            _popup.IsOpen = true;
            FadeIn.Begin();
            if (AutoClose)
                if (!_tmr.IsEnabled)
                    _tmr.Start();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stops once the box no longer auto-closes or its popup is closed; otherwise each 100
            // ms tick subtracts from TimeLeft, so 1500 ms takes 15 ticks.
            if (!AutoClose || !_popup.IsOpen)
            {
                _tmr.Stop();
            }
            else
            {
                TimeLeft -= TickTime;
                if (TimeLeft <= 0)
                {
                    _tmr.Stop();
                    OnClose(true);
                }
            }
        }
        private bool _loaded = false;

        private void AddMsg(string message, Syriren.Log.LogType type, int msLifeTime)
        {
            if (AutoClose)
            {
                // Taking the maximum only extends the lifetime: with 800 ms left and a new 2000 ms
                // message, 2000 remains; a 0 or -1 lifetime here leaves the box auto-closing.
                this.pbLife.Maximum = Math.Max(this.pbLife.Maximum, msLifeTime);
                this.TimeLeft = Math.Max(this.TimeLeft, msLifeTime);
            }
            this._list.Add(new MsgBoxItem(message, type));
        }

        private void lbItems_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scrolls to the bottom whenever the list has a real size, keeping the latest appended
            // message in view.
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
                scroll.ScrollToVerticalOffset(scroll.ScrollableHeight);
        }
        /// <summary>
        /// Starts the closing process for this Toast
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions when closing this Toast</param>
        private void OnClose(bool useTransitions)
        {
            // With transitions FadeOut_Completed hides the popup later; without them it is hidden
            // at once. Either way the bookkeeping below runs on the first call, so Closed is
            // raised when closing starts, not after the fade.
            if (_closePending)
                return;
            _closePending = true;
            if (useTransitions)
            {
                FadeOut.Begin();
            }
            else
            {
                _popup.IsOpen = false;
                _closePending = false;
            }

            if (_closed)
                return;
            _closed = true;
            _totalCount--;
            // Dropping the group entry here means a Show for the same key during the fade creates
            // a new box.
            if (!string.IsNullOrEmpty(_group))
            {
                _groups.Remove(_group);
            }
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            OnClose(false);
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
            // A click keeps the box open: auto-close is disabled so the next tick stops the timer,
            // the fade is stopped and opacity restored, and the popup closed and reopened. If a
            // fade had already begun, _closed stays set, so a later close hides the box without
            // raising Closed again.
            this.AutoClose = false;
            this.FadeOut.Stop();
            this.Opacity = 1.0;
            _closePending = false;
            this.pbLife.Value = this.pbLife.Maximum;
            _popup.IsOpen = false;
            _popup.IsOpen = true;
        }
        private bool _mouseDown;
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
        }
    }
}
