using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Threading;
using System.Windows.Threading;
using System.Collections.Generic;
using Syriren.UI;

namespace Syriren.Data
{
    /// <summary>
    /// 向网页请求数据
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// 当前 包
        /// </summary>
        public static Packet Current;
        /// <summary>
        /// 欲发队列 
        /// </summary>
        
        public static System.Collections.Generic.Queue<Packet> List = new System.Collections.Generic.Queue<Packet>();
        /// <summary>
        /// 总计数
        /// </summary>
        public static int Count = 0;
        /// <summary>
        /// 延迟发送计时器
        /// </summary>
        public static DispatcherTimer Timer;
        /// <summary>
        /// 超时检测
        /// </summary>
        public static DispatcherTimer CheckTimer;
        /// <summary>
        /// 索引
        /// </summary>
        PacketType type;
        /// <summary>
        /// 索引
        /// </summary>
        int index;
        /// <summary>
        /// 记时
        /// </summary>
        DateTime time;
        /// <summary>
        /// 参数
        /// </summary>
        public object[] parms;
        /// <summary>
        /// 发送源
        /// </summary>
        public object source;
        /// <summary>
        /// 完成事件
        /// </summary>
        public EventHandler CompletedDo;
        /// <summary>
        /// 包状态
        /// </summary>
        PacketStatus status;
        /// <summary>
        /// 参数
        /// </summary>
        public string function;
        /// <summary>
        /// 对应Pop
        /// </summary>
        Pop pop;
        /// <summary>
        /// 通讯结果
        /// </summary>
        public object result;
        /// <summary>
        /// 完成前拦截  用于缓存
        /// </summary>
        static EventHandler pressAction;
        /// <summary>
        /// 完成前拦截
        /// </summary>
        static EventHandler completedAction;
        /// <summary>
        /// 是否异步发送包
        /// </summary>
        bool asynchronous = true;


        /// <summary>
        /// 包
        /// </summary>
        /// <param name="sender">发送源</param>
        /// <param name="pType">发送方式类型</param>
        /// <param name="asyn">是否异步发送包</param>
        /// <param name="func">主函数</param>
        /// <param name="pars">参数列表</param>
        /// <param name="cb">结束完成函数</param>
        public Packet(object sender, PacketType pType, bool asyn, string func, object[] pars, EventHandler cb)
        {
            // Each packet takes the next number from a shared counter, and that number names its
            // default Pop.
            index = Count += 1;
            source = sender;
            type = pType;
            parms = pars;
            CompletedDo += cb;
            function = func;
            // HTTP packets are always asynchronous. Page-script calls follow the asyn argument.
            if (type == PacketType.HttpWebRequest)
                asynchronous = true;
            else
                asynchronous = asyn;
            // Enqueuing starts sending at once if nothing is in flight. A synchronous script call
            // has always finished when the constructor returns.
            Check(this);

        }
        /// <summary>
        /// 易于生成POP
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="closeDo">点击弹出层操作</param>
        /// <param name="silent">true 静音 无动画 不阻挡</param>
        /// <returns></returns>
        public Pop Pop(string name, EventHandler closeDo, bool silent)
        {
            pop = new Pop(name == null ? "Packet" + index.ToString() : name, 17, "", 30, new UI.Loading(), closeDo);
            pop.Visibility = silent ? Visibility.Collapsed : Visibility.Visible;
            pop.Silent = silent;
            return pop;
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private static void TimerIni()
        {
            if (Timer == null)
            {
                Timer = new DispatcherTimer();
                Timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                Timer.Tick += new EventHandler(SendGoOn);
            }
            if (CheckTimer == null)
            {
                CheckTimer = new DispatcherTimer();
                // Every 30 seconds a packet in flight for more than 20 seconds raises a warning
                // Pop. OK moves on to the next packet, and Cancel drops the current one and sends
                // again.
                CheckTimer.Interval = new TimeSpan(0, 0, 0, 30);
                CheckTimer.Tick += (d, e) =>
                {
                    CheckTimer.Stop();
                    if (Current != null)
                    {
                        if (DateTime.Now.Subtract(Current.time).TotalSeconds > 20)
                        {
                            Pop lost = new Pop("PacketLost", 29, string.Format("可能有包丢失 ( {0} )", Current.function), 0, null, null);
                            lost.ButtonOkClick += new EventHandler(SendGoOn);
                            lost.ButtonCancelClick += (m, t) =>
                            {
                                Completed(false);
                                Send();
                            };
                        }
                    }
                    CheckTimer.Start();
                };
                CheckTimer.Start();
            }
        }
        /// <summary>
        /// 发送
        /// </summary>
        public static void Send()
        {
            TimerIni();
            if (List.Count > 0)
            {
                // Packets go out one at a time in FIFO order. An empty queue clears Current so the
                // next new packet starts immediately.
                SendStart(List.Dequeue());
            }
            else
                Current = null;
        }
        /// <summary>
        /// 重发
        /// </summary>
        public static void ReSend()
        {
            Packet Curr = Current;
            if (Curr != null)
                SendStart(Curr);
        }

        /// <summary>
        /// 真正发送
        /// </summary>
        /// <param name="packet"></param>
        private static void SendStart(Packet packet)
        {
            Packet Next = packet;
            Current = Next;
            Next.time = DateTime.Now;
            if (Next.type == PacketType.HttpWebRequest)
            {
                string sendValue = Next.parms == null ? "" : Next.parms.GetValue(0).ToString();
                // The result briefly holds the HttpPacket and is replaced by its decoded result
                // when the call completes. CompletedDo is cleared before Completed runs, so the
                // callback fires only once.
                Next.result = new HttpPacket(Next.function, sendValue, (send, evt) =>
                {
                    /*  HttpPacket.result 已经是decode过的了  */
                    Next.result = (Next.result as HttpPacket).result;
                    if (Next.CompletedDo != null)
                        Next.CompletedDo(Next, null);
                    Next.CompletedDo = null;
                    Completed(true);
                });
            }
            else if (Next.type == PacketType.AjaxFunction || Next.type == PacketType.AjaxEval)
            {
                object result = null;
                try
                {
                    if (Next.type == PacketType.AjaxEval)
                    {
                        result = HtmlPage.Window.Eval(Next.function);
                    }
                    else if (Next.type == PacketType.AjaxFunction)
                    {
                        result = HtmlPage.Window.Invoke(Next.function, Next.parms);

                    }
                    Next.result = result;
                    // Asynchronous script packets stay Current until something calls Completed.
                    // Until then the queue does not move on.
                    if (!Next.asynchronous)
                    {
                        Completed(true);
                    }
                }
                catch
                {
                    Completed(false);
                }
            }
        }
        /// <summary>
        /// 结束
        /// </summary>
        /// <param name="succeed"></param>
        public static void Completed(bool succeed)
        {
            if (Current != null)
            {
                if (Current.pop != null)
                {
                    Current.pop.Close();
                }
                if (!succeed)
                {
                    Current.status = PacketStatus.Cancel;
                    Current = null;
                }
                else
                {
                    Current.status = PacketStatus.Completed;
                    if (Current.CompletedDo != null)//完成函数不为空时
                        Current.CompletedDo(Current, null);
                    Current = null;
                }
            }
            // The next packet is sent by the 50 ms timer rather than directly, which keeps the
            // callback from starting the next send inside itself.
            Timer.Start();
        }
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void SendGoOn(object sender, EventArgs e)
        {
            Timer.Stop();//停止
            Send();
        }


        /// <summary>
        /// 检查 有待发就等待sendgoon事件唤起      没有就直接调用
        /// </summary>
        /// <param name="packet"></param>
        private static void Check(Packet packet)
        {
            // A synchronous script call is made at once, beside the packet in flight, because its
            // caller reads the result as soon as the constructor returns.
            if (!packet.asynchronous && Current != null)
            {
                Packet inFlight = Current;
                SendStart(packet);
                Timer.Stop();
                Current = inFlight;
                return;
            }
            List.Enqueue(packet);
            if (Current == null)
            {
                Send();
            }
            else
            {
                // Wait marks only packets queued behind one in flight.
                packet.status = PacketStatus.Wait;
            }
        }
    }

    /// <summary>
    /// ajax网页交互
    /// </summary>
    public partial class Ajax
    {
        #region 调用方法

        /// <summary>
        /// 获取v2v打洞服务器端口
        /// </summary>
        /// <returns></returns>
        public static ushort GetV2vPort(object sender)
        {
            Packet p = new Packet(sender, PacketType.AjaxFunction, false, "GetV2VPort", null, null);
            ushort port = 0;
            try
            {
                // The call is synchronous, so the result is available here. A null or unparsable
                // reply gives port 0.
                port = ushort.Parse(p.result.ToString());
            }
            catch { }
            return port;
        }

        /// <summary>
        /// Asks the page to sign the user out; the packet stays current until the page answers with SL.Call("Logout").
        /// </summary>
        public static void Signout(object sender)
        {
            new Packet(sender, PacketType.AjaxFunction, true, "SyrirenLogout", null, null);
        }
        #endregion
    }
}
