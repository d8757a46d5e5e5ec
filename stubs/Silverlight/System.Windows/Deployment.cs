// Silverlight stand-in: System.Windows.Deployment, holding the one UI Dispatcher and the XAP's parts. Not Silverlight's code.
using System.Windows.Threading;

namespace System.Windows
{
    public class Deployment : DependencyObject
    {
        private static readonly Deployment _current = new Deployment();
        private readonly Dispatcher _dispatcher = new Dispatcher();
        private readonly AssemblyPartCollection _parts = new AssemblyPartCollection();

        public static Deployment Current { get { return _current; } }

        public new Dispatcher Dispatcher { get { return _dispatcher; } }

        /// <summary>The assemblies of the XAP (the host stand-in fills it from the served folder).</summary>
        public AssemblyPartCollection Parts { get { return _parts; } }

        public string EntryPointAssembly { get; set; }
        public string EntryPointType { get; set; }
        public string RuntimeVersion { get { return "5.0.5.0"; } }

        /// <summary>An exception thrown by work on the UI thread; the host stand-in reports it.</summary>
        public static event Action<Exception> UnhandledException;

        internal static void RaiseUnhandled(Exception e)
        {
            if (e is Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Application app = Application.Current;
            if (app != null && app.RaiseUnhandled(e)) return;
            Action<Exception> handler = UnhandledException;
            if (handler != null) handler(e);
            else Console.Error.WriteLine(e);
        }
    }
}
