// Silverlight stand-in: System.Windows.Deployment, holding the one UI Dispatcher. Not Silverlight's code.
using System.Windows.Threading;

namespace System.Windows
{
    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();
        private readonly Dispatcher _dispatcher = new Dispatcher();

        public static Deployment Current { get { return _current; } }

        public Dispatcher Dispatcher { get { return _dispatcher; } }

        /// <summary>An exception thrown by work on the UI thread; the host stand-in reports it.</summary>
        public static event Action<Exception> UnhandledException;

        internal static void RaiseUnhandled(Exception e)
        {
            Action<Exception> handler = UnhandledException;
            if (handler != null) handler(e);
            else Console.Error.WriteLine(e);
        }
    }
}
