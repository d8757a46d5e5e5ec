/*
 * Shows message panels inside a shared Grid, each added as a named child so a later pop with the
 * same name can find and reuse it. The constructor either reconfigures an existing pop of that
 * name and stops, or builds a new one, adds it to the parent and fades it in. SetContent turns
 * type bits into visible buttons and timers. Non-Stay pops close after 2 s; Stay pops with an
 * interval show a timeout text and close 2 s later. Close fades out, then Kill removes the pop and
 * runs PopCloseDo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;

using Syriren.Resources.Lang;

namespace Syriren
{
    public partial class Pop : UserControl
    {
        #region 全局属性
        /// <summary>
        /// Counter behind the names of unnamed pops: they are "1", "2" and so on, shared by all
        /// instances.
        /// </summary>
        static long AutoName = 0;
        /// <summary>
        /// Next z-index to hand out. It grows by one per constructed pop, including one that only
        /// reuses an existing pop.
        /// </summary>
        public static int PopZIndex = 20;
        #endregion


        private System.Windows.Threading.DispatcherTimer Timer;
        private int _popType;
        private DateTime Time;
        public EventHandler ButtonOkClick;
        public EventHandler ButtonCancelClick;

        private int ZIndex;

        #region popWin
        public EventHandler PopCloseDo;
        private Grid PopParent;

        /// <summary>
        /// Default parent for pops created without a parentGrid. It must be set through SetPopsWin
        /// first, because Create adds the pop to it.
        /// </summary>
        public static Grid PopsContainer;

        public static void SetPopsWin(Grid win)
        {
            PopsContainer = win;
        }

        public UIElement Child;

        /// <summary>
        /// Looks up a pop by the Name that Create assigns, inside the parent grid. It returns null
        /// when there is no parent.
        /// </summary>
        public Pop Find(string PopName)
        {
            if (PopParent == null)
                return null;
            else
                return PopParent.FindName(PopName) as Pop;
        }

        #region  窗口事件
        public Pop(string message)
            : this(null, PopType.ButtonClose, message, 0, null, null)
        {
        }
        public Pop(string PopName, string message)
            : this(PopName, PopType.ButtonClose, message, 0, null, null)
        {
        }
        #endregion


        public Pop(string PopName, int Type, string message, int interval,
            FrameworkElement element, EventHandler closeDo)
            : this(PopName, Type, message, interval, element, closeDo, null)
        {
        }

        /// <summary>
        /// Keeps Close from restarting the fade-out and subscribing Kill a second time.
        /// </summary>
        bool IsClosing = false;

        /// <summary>
        /// When set, the close, OK and Cancel buttons only collapse the pop instead of closing it.
        /// </summary>
        public bool IsHide = false;
        /// <summary>
        /// Set while the pop is maximized. It blocks dragging.
        /// </summary>
        private bool MaxScreen = false;

        /// <summary>
        /// A Silent pop becomes visible again the next time ResetMessage runs.
        /// </summary>
        public bool Silent = false;

        public Pop(string popName, int type, string message, int interval,
            FrameworkElement element, EventHandler closeDo, Grid parentGrid)
        {
            Loaded += Pop_Loaded;

            PopParent = parentGrid == null ? PopsContainer : parentGrid;

            if (popName == null)
            {
                AutoName++;
                popName = AutoName.ToString();
            }

            Pop old;
            bool needMsgRePosition = false;

            // Past 999999 the counter restarts at 20.
            if (PopZIndex > 999999)
            {
                ZIndex = 20;
                PopZIndex = 20;
            }
            else
                ZIndex = PopZIndex++;


            // CheckExsit also stops the existing pop's timer, so its old close or timeout does not
            // fire during reuse.
            if (CheckExsit(popName, type, out old))
            {
                if (PopType.Check(type, 1024))
                {
                    // With bit 1024 a new pop is made under a free name: "msg" becomes "msg_",
                    // then "msg__", until Find returns null.
                    while (Find(popName) != null)
                        popName += "_";
                }
                else
                {
                    // With bit 256 the new message is appended on its own line: old "A" plus new
                    // "B" gives "A\nB".
                    if (PopType.Check(type, 256))
                    {
                        needMsgRePosition = true;

                        var temp = old.MessageContent.Text;
                        if (temp != null)
                        {
                            temp += "\n";
                        }
                        message = temp + message;
                    }


                    // The existing pop takes the new content. This object returns without
                    // InitializeComponent and is never added, so the pop on screen is old, not the
                    // instance the caller holds.
                    old.SetContent(type, message, interval, element, closeDo);
                    return;
                }
            }

            Create(popName);

            SetContent(type, message, interval, element, closeDo);


            if (!needMsgRePosition)
            {
                // Pops without bit 256 get a small offset from Basic.GetRandom(2, 0, 20) on their
                // translate transform.
                if (!PopType.Check(type, 256))
                {
                    int[] temp = Basic.GetRandom(2, 0, 20);
                    trans.X = temp[0];
                    trans.Y = temp[1];
                }

                fadeIn.Stop();
                Storyboard.SetTarget(fadeInAnimation, this);
                fadeIn.Begin();
            }

        }

        void Pop_Loaded(object sender, RoutedEventArgs e)
        {
            // Dragging works only through popHead. DragDo moves the pop and DragDone restores full
            // opacity.
            MouseEventHelper MouseEventHelper = new MouseEventHelper(popHead);
            MouseEventHelper.DragDo += new MouseEventHandler(PopWin_DragDo);
            MouseEventHelper.DragDone += new MouseEventHandler(Mousehelper_DragDone);
        }

        void Mousehelper_DragDone(object sender, MouseEventArgs e)
        {
            this.Opacity = 1;
        }


        /// <summary>
        /// Moves the pop by the pointer's offset from helper.MouseAbsolutePosition. An axis stays
        /// still while the pointer, in root coordinates, is within 20 px of the parent's edge. For
        /// example, with the parent at x 0 and 800 wide, a pointer at x 790 passes 780, so x is 0.
        /// </summary>
        private void PopWin_DragDo(object sender, EventArgs e)
        {
            if (MaxScreen) return;
            var helper = sender as MouseEventHelper;

            if (!helper.EventBody.Equals(popHead))
            {
                return;
            }


            Point pDown = helper.MouseAbsolutePosition;
            Point pCurrent = (e as MouseEventArgs).GetPosition(popHead);

            Point parentPoint = PopParent.TransformToVisual(null).Transform(new Point(0, 0));
            Point childPoint = popHead.TransformToVisual(null).Transform(new Point(0, 0));



            double x = pCurrent.X - pDown.X;
            double y = pCurrent.Y - pDown.Y;

            if (childPoint.X + pCurrent.X < parentPoint.X + 20) x = 0;
            if (childPoint.X + pCurrent.X > parentPoint.X + PopParent.ActualWidth - 20) x = 0;

            if (childPoint.Y + pCurrent.Y < parentPoint.Y + 20) y = 0;
            if (childPoint.Y + pCurrent.Y > parentPoint.Y + PopParent.ActualHeight - 20) y = 0;




            trans.X += x;
            trans.Y += y;


            this.Opacity = 0.5;
        }


        private void PopWin_DoubleQuickClickDo(object sender, EventArgs e)
        {
            // Toggling is off when the type lacks bit 32, which hides MinButton.
            if (MinButton.Visibility == Visibility.Collapsed) return;

            if (!MaxScreen)
            {
                MaxScreen = true;
                this.SetWidthHeight(SizeType.Max, 0, 0);
            }
            else
            {
                MaxScreen = false;
                this.SetWidthHeight(SizeType.Auto, 0, 0);
            }
        }



        #endregion

        #region 窗口设置函数

        private bool CheckExsit(string popName, int type, out Pop oldPop)
        {
            Pop old = Find(popName);
            oldPop = null;
            if (old != null)
            {
                if (old.Timer != null)
                    old.Timer.Stop();

                oldPop = old;


                return true;
            }
            return false;
        }

        /// <summary>
        /// InitializeComponent must run before the pop is named, used or added, because SetContent
        /// touches its named parts.
        /// </summary>
        private void Create(string popName)
        {
            InitializeComponent();
            this.Name = popName;

            Time = DateTime.Now;

            PopParent.Children.Add(this);
        }

        /// <summary>
        /// Shows the timeout text after interval seconds (5 gives 5000 ms). Both handlers are
        /// removed before TimerOut is added, so only one handler runs on the reused timer.
        /// </summary>
        private void TimerDo(int interval)
        {
            if (Timer == null)
                Timer = new System.Windows.Threading.DispatcherTimer();
            else
                Timer.Stop();

            Timer.Interval = new TimeSpan(0, 0, 0, 0, interval * 1000);
            Timer.Tick -= new EventHandler(AutoClose);
            Timer.Tick -= new EventHandler(TimerOut);
            Timer.Tick += new EventHandler(TimerOut);
            Timer.Start();
        }

        private void TimerOut(object sender, EventArgs e)
        {
            ResetMessage(Strings.timeOut);
            Stay(2);
        }

        /// <summary>
        /// Same timer handling as TimerDo, but ticking AutoClose, so the pop closes after interval
        /// seconds.
        /// </summary>
        private void Stay(int interval)
        {
            if (Timer == null)
                Timer = new System.Windows.Threading.DispatcherTimer();
            else
                Timer.Stop();

            Timer.Interval = new TimeSpan(0, 0, 0, 0, interval * 1000);
            Timer.Tick -= new EventHandler(TimerOut);
            Timer.Tick -= new EventHandler(AutoClose);
            Timer.Tick += new EventHandler(AutoClose);
            Timer.Start();
        }

        private void AutoClose(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// A Stay pop with interval 0 starts no timer. Because CheckExsit stopped any old timer, a
        /// reused Stay pop then stays open. Every other type closes after 2 s.
        /// </summary>
        public void SetContent(int Type, string message, int interval,
            UIElement element, EventHandler closeDo)
        {
            _popType = Type;

            // Type 0 builds a hidden pop; any other type shows it, also a reused one that was hidden.
            this.Visibility = _popType == 0 ? Visibility.Collapsed : Visibility.Visible;

            if (PopType.Check(_popType, PopType.Stay))
            {
                if (interval > 0)
                    TimerDo(interval);
            }
            else
                Stay(2);

            SetPopZIndex(ZIndex);

            CloseButton.Visibility = PopType.Check(_popType, PopType.ButtonClose) ?
                Visibility.Visible : Visibility.Collapsed;
            MinButton.Visibility = PopType.Check(_popType, 32) ?
                Visibility.Visible : Visibility.Collapsed;
            NextButton.Visibility = PopType.Check(_popType, 64) ?
                Visibility.Visible : Visibility.Collapsed;

            // Without an element, the default layout shows message, buttons and progress panel by
            // type bits. With an element, it replaces the scroll content.
            if (element == null)
            {
                progressPanel.Visibility = PopType.Check(_popType, PopType.ProgressBar) ?
                    Visibility.Visible : Visibility.Collapsed;
                button_ok.Visibility = PopType.Check(_popType, PopType.ButtonOk) ?
                    Visibility.Visible : Visibility.Collapsed;
                button_cancel.Visibility = PopType.Check(_popType, PopType.ButtonCancel) ?
                    Visibility.Visible : Visibility.Collapsed;
                MessageContent.Text = message;

                Child = defaultContent;
            }
            else
                ResetContent(element);



            // A null closeDo keeps any callback set earlier.
            if (closeDo != null)
                PopCloseDo = closeDo;

        }

        /// <summary>
        /// pro is a percentage. For example, 42.5 sets the bar value and shows "42.5%".
        /// </summary>
        public void UpdateProgressbar(double pro)
        {
            this.progressbar.Value = pro;
            this.progress.Text = pro.ToString() + "%";
        }



        /// <summary>
        /// Sizes popContent as fractions of the parent. Max is 1×1 with zero margin. Message on a
        /// 1000×500 parent gives 300×100. Auto leaves the size unchanged. Any other type uses the
        /// width and height passed in as fractions. MinButton.DataContext is "1" when maximized and
        /// "2" otherwise.
        /// </summary>
        public void SetWidthHeight(SizeType type, double width,
            double height)
        {
            MinButton.DataContext = "2";
            if (type == SizeType.Auto)
            {

            }
            else
            {
                if (type == SizeType.Max)
                {
                    width = 1;
                    height = 1;
                    MinButton.DataContext = "1";

                    popWin.Margin = new Thickness(0);

                }
                else if (type == SizeType.Message)
                {
                    width = 0.3;
                    height = 0.2;
                }
                else if (type == SizeType.Min)
                {
                    width = 0.05;
                    height = 0.1;
                }

                popContent.Width = PopParent.ActualWidth * width;
                popContent.Height = PopParent.ActualHeight * height;
            }
        }


        public void Close()
        {
            // The timer stops even when a close is already running, so no tick reaches a closing
            // pop.
            if (Timer != null)
                Timer.Stop();
            if (IsClosing) return;

            fadeOut.Stop();
            Storyboard.SetTarget(fadeOutAnimation, this);
            fadeOut.Begin();
            IsClosing = true;

            // Kill runs when the fade-out finishes, so removal waits for the animation.
            fadeOut.Completed += Kill;
        }

        /// <summary>
        /// Removes the pop and then passes the fade-out's event args to PopCloseDo.
        /// </summary>
        public void Kill(object sender, EventArgs e)
        {
            PopParent.Children.Remove(this);

            if (PopCloseDo != null)
                PopCloseDo(this, e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsClosing) return;
            if (IsHide)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
                Close();
        }
        /// <summary>
        /// Swaps z-index with the child just before this pop in the parent. The first child wraps
        /// to the last one: with [A, B, C] and this A, it swaps with C. If the previous child is
        /// not a Pop, nothing changes.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            var children = PopParent.Children;

            if (children.Count == 1) return;

            int i = 0;
            for (i = 0; i < children.Count; i++)
            {
                if (children[i] as Pop == this)
                {

                    break;
                }
            }

            if (i == 0)
                i = children.Count;

            Pop pp = children[i - 1] as Pop;
            if (pp != null)
            {
                int currentZ = ZIndex;
                SetPopZIndex(pp.ZIndex);
                pp.SetPopZIndex(currentZ);
            }


        }

        /// <summary>
        /// Stores the index in the field too, because DownButton_Click reads ZIndex to swap.
        /// </summary>
        public void SetPopZIndex(int index)
        {
            this.SetValue(Canvas.ZIndexProperty, index);
            ZIndex = index;
        }
        #endregion

        #region 内容内容设置
        /// <summary>
        /// The element is shown in popContent, with a vertical scrollbar when it overflows, and
        /// kept in Child.
        /// </summary>
        public void ResetContent(UIElement element)
        {
            Child = element;

            popContent.Content = element;

            popContent.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }


        public void ResetMessage(string message)
        {
            if (Silent)
            {
                this.Visibility = Visibility.Visible;
                Silent = false;
            }

            TextBlock text = new TextBlock();
            text.Text = message;
            text.Foreground = new SolidColorBrush() { Color = Color.FromArgb(255, 240, 248, 255) };

            ResetContent(text);
        }
        #endregion

        #region 各种事件

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            PopWin_DoubleQuickClickDo(sender, e);
        }

        /// <summary>
        /// The OK handler runs before the pop closes or hides. Cancel below does the same.
        /// </summary>
        private void button_ok_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonOkClick != null)
                ButtonOkClick(this, e);

            CloseButton_Click(sender, e);
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonCancelClick != null)
                ButtonCancelClick(this, e);

            CloseButton_Click(sender, e);
        }
        #endregion
    }
}
