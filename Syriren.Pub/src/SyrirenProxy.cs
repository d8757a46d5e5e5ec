using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren
{
    /// <summary>
    /// Static slots for the service implementations; every slot starts with a placeholder and can
    /// be replaced by assigning the property.
    /// </summary>
    public class SyrirenProxy
    {
        /// <summary>
        /// Fills every slot before first use, so reading a property never yields null unless a
        /// caller assigns null.
        /// </summary>
        static SyrirenProxy()
        {
            Desktop = new FakeDesktop();
            Login = new FakeLogin();
            V2v = new FakeV2v();
            Thread = new FakeThread();
        }

        private static IDesktop desktop;
        public static IDesktop Desktop  
        {
            get { return desktop; }
            set { desktop = value; }
        }

        private static ILoginProxy login;
        public static ILoginProxy Login
        {
            get { return login; }
            set { login = value; }
        }

        private static IV2v v2v;
        public static IV2v V2v
        {
            get { return v2v; }
            set { v2v = value; }
        }

        private static IThread thread;
        public static IThread Thread
        {
            get { return thread; }
            set { thread = value; }
        }
    }

    /// <summary>
    /// Placeholder thread slot that only stores the UI thread and dispatcher it is given; both stay
    /// null until assigned.
    /// </summary>
    public class FakeThread : IThread
    {
        private System.Threading.Thread uiThread;
        public System.Threading.Thread UIThread
        {
            get { return uiThread; }
            set { uiThread = value; }
        }

        private System.Windows.Threading.Dispatcher uiDispatcher;
        public System.Windows.Threading.Dispatcher UIDispatcher
        {
            get { return uiDispatcher; }
            set { uiDispatcher = value; }
        }
    }
}
