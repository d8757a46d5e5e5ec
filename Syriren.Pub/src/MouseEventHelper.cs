/*
 * Turns left-button events on one element into click, double-click and drag events. A press from
 * the idle state raises StartDo and starts a 300 ms timer; a second press before the tick raises
 * DoubleQuickClickDo, while a tick that finds the first press still pending raises
 * OnceCommonClickDo. Separately, a press arms dragging, each move while armed raises DragDo, and
 * the release raises DragDone only if a move happened. With IsEnable false every handler, the
 * timer tick included, returns at once.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System;
using System.Windows;

namespace Syriren
{
    public class MouseEventHelper
    {
        const int START = 0;
        const int FIRST_DOWN = 1;
        const int FIRST_UP = 2;
        const int SECOND_DOWN = 4;
        const int SECOND_UP = 8;
        const int END = 16;
        const int ONCE_PRESS = 1;			//单击按下的currentstate
        const int TO_ONCE_CLICK = 2;		//单击的currentstate
        const int ONCE_QUICK_CLICK = 3;		//单击 
        const int DOUBLE_PRESS = 6;			//双击按下的currentstate
        const int TO_DOUBLE_CLICK = 4;		//双击的currentstate
        const int DOUBLE_QUICK_CLICK = 14;	//双击  ＝＝快速右击

        Popup popup;
        DispatcherTimer CheckTime;

        public event MouseEventHandler StartDo; //mouseDown
        public event MouseEventHandler DragDo;  //mouseMove
        public event MouseEventHandler DragDone; //mouseUp
        public event MouseEventHandler OnceCommonClickDo;// normalActiveDo;
        public event MouseEventHandler DoubleQuickClickDo; //double async no move

        public FrameworkElement EventBody { get; set; }
        private int EventState { get; set; }
        private bool CanMouseMove { get; set; }

        public bool IsEnable = true;

        private bool isDraging { get; set; }

        public MouseEventArgs MouseState { get; set; }
        public Point MouseAbsolutePosition { get; set; }
        public bool IsDoublePressDrag{get;set;}
        public MouseEventHelper(FrameworkElement element)
        {
            popup = new Popup();

            StartDo = null;
            DragDo = null;
            OnceCommonClickDo = null;
            DoubleQuickClickDo = null;
            this.EventBody = element;
            this.EventBody.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftButtonDown);
            this.EventBody.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftButtonUp);
            this.EventBody.MouseMove += new MouseEventHandler(MouseMove);

            CheckTime = new DispatcherTimer();
            CheckTime.Tick += new EventHandler(EndEventCheck);
            CheckTime.Interval = new TimeSpan(0, 0, 0, 0, 300);

            EventState = MouseEventHelper.START;
        }

        void EndEventCheck(object sender, EventArgs e)
        {
            // When disabled the timer is neither stopped nor the state reset, so a pending first
            // press stays pending until a tick arrives while enabled.
            if (!IsEnable) return;

            if (EventState == MouseEventHelper.FIRST_DOWN && OnceCommonClickDo != null)
                OnceCommonClickDo(this.EventBody, MouseState);

            EventState = MouseEventHelper.START;
            IsDoublePressDrag = false;
            CheckTime.Stop();
        }

        public void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnable) return;

            this.MouseState = e;
            this.MouseAbsolutePosition = MouseState.GetPosition(this.EventBody);
            this.CanMouseMove = true;
            // Capture is taken only when a drag handler is subscribed, so moves outside the
            // element keep arriving during a drag; button-up releases it.
            if (DragDo != null)
                ((sender as FrameworkElement)).CaptureMouse();

            switch (EventState)
            {
                case (MouseEventHelper.START):
                    if (StartDo != null)
                        StartDo(sender, e);
                    EventState = MouseEventHelper.FIRST_DOWN;
                    CheckTime.Start();
                    break;
                // A second press inside the timer interval counts as a double click; the timer is
                // not stopped here, so its next tick finds START, raises nothing and stops.
                case (MouseEventHelper.FIRST_DOWN):
                    if (DoubleQuickClickDo != null)
                        DoubleQuickClickDo(this.EventBody, this.MouseState);

                    EventState = MouseEventHelper.START;
                    IsDoublePressDrag = false;
                    break;
            }
        }

        void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnable) return;

            MouseState = e;

            // DragDone fires only if at least one MouseMove came between press and release, so a
            // plain click never raises it.
            if (DragDone != null && isDraging)
            {
                DragDone(this, e);
            }

            this.MouseAbsolutePosition = this.MouseState.GetPosition(this.EventBody);
            this.CanMouseMove = false;

            this.isDraging = false;
            this.EventBody.ReleaseMouseCapture();
            EventBody.Cursor = Cursors.Arrow;
        }

        void MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsEnable) return;

            MouseState = e;

            // CanMouseMove is set by a press and cleared by a release, so moves with the button up
            // do nothing.
            if (CanMouseMove)
            {
                this.EventBody.Cursor = Cursors.Hand;
                isDraging = true;
                if (DragDo != null)
                {
                    // DragDo and DragDone get the helper as sender, whereas StartDo gets the
                    // element that raised the press.
                    DragDo(this, e);
                }
            }
        }
    }
}
