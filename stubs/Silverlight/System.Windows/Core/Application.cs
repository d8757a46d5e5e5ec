// Silverlight stand-in: Application, SilverlightHost, Content, AssemblyPart and Deployment.Parts, StreamResourceInfo.
// Not Silverlight's code: the host stand-in constructs the Application and raises Startup (StandInHost.Start);
// LoadComponent builds the tree from XAML embedded in the component's assembly; AssemblyPart.Load loads bytes once.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        private static Application _current;
        private UIElement _root;
        private ResourceDictionary _resources = new ResourceDictionary();
        private readonly Interop.SilverlightHost _host = new Interop.SilverlightHost();

        public Application() { _current = this; }

        public static Application Current { get { return _current; } }

        public UIElement RootVisual
        {
            get { return _root; }
            set
            {
                if (_root != null || value == null) return; // Silverlight takes the root visual once
                _root = value;
                _root.SetLive(true);
            }
        }

        public ResourceDictionary Resources { get { return _resources; } set { _resources = value ?? new ResourceDictionary(); } }
        public Interop.SilverlightHost Host { get { return _host; } }
        /// <summary>
        /// This is always false here, whatever the host; Silverlight reports true when the
        /// application runs out of the browser. HasElevatedPermissions is likewise fixed at false.
        /// </summary>
        public bool IsRunningOutOfBrowser { get { return false; } }
        public bool HasElevatedPermissions { get { return false; } }
        /// <summary>
        /// This is a bool that is always false here, while Silverlight's InstallState is an
        /// enumeration.
        /// </summary>
        public bool InstallState { get { return false; } }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseStartup(IDictionary<string, string> initParams)
        {
            if (Startup != null) Startup(this, new StartupEventArgs(initParams ?? new Dictionary<string, string>()));
        }

        internal void RaiseExit() { if (Exit != null) Exit(this, EventArgs.Empty); }

        /// <summary>Gives an exception to the application's UnhandledException; true when the application handled it.</summary>
        internal bool RaiseUnhandled(Exception e)
        {
            if (UnhandledException == null) return false;
            ApplicationUnhandledExceptionEventArgs a = new ApplicationUnhandledExceptionEventArgs(e, false);
            UnhandledException(this, a);
            return a.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (resourceLocator == null) throw new ArgumentNullException("resourceLocator");
            string xaml;
            using (Stream s = OpenComponent(resourceLocator))
            {
                if (s == null) throw new XamlParseException("The XAML resource " + resourceLocator + " was not found.");
                using (StreamReader r = new StreamReader(s)) xaml = r.ReadToEnd();
            }
            XamlLoader.LoadInto(component, xaml, resourceLocator);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null) throw new ArgumentNullException("uriResource");
            Stream s = OpenComponent(uriResource);
            if (s == null && !uriResource.IsAbsoluteUri)
            {
                // a file of the XAP (the served folder)
                string folder = StandInHost.XapFolder;
                if (folder != null)
                {
                    string path = Path.Combine(folder, uriResource.OriginalString.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
                    if (File.Exists(path)) s = File.OpenRead(path);
                }
            }
            return s == null ? null : new StreamResourceInfo(s, null);
        }

        /// <summary>
        /// The package argument is ignored in this stub and the URI is resolved as in the overload
        /// above, unlike Silverlight, which reads the resource from the given package.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(StreamResourceInfo zipPackageStreamResourceInfo, Uri uriResource)
        {
            return GetResourceStream(uriResource);
        }

        /// <summary>"/Assembly;component/path" (or "Assembly;component/path") to the embedded resource of that path.</summary>
        internal static Stream OpenComponent(Uri uri)
        {
            string s = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            Assembly asm;
            string path;
            if (c >= 0)
            {
                string name = s.Substring(0, c).TrimStart('/');
                path = s.Substring(c + ";component/".Length);
                asm = AssemblyPart.FindLoaded(name);
                if (asm == null) { try { asm = Assembly.Load(new AssemblyName(name)); } catch (Exception) { return null; } }
            }
            else
            {
                asm = Assembly.GetEntryAssembly();
                if (_current != null) asm = _current.GetType().Assembly;
                path = s.TrimStart('/');
            }
            return OpenResource(asm, path);
        }

        internal static Stream OpenResource(Assembly asm, string path)
        {
            if (asm == null) return null;
            path = Uri.UnescapeDataString(path).Replace('\\', '/').TrimStart('/');
            foreach (string n in asm.GetManifestResourceNames())
                if (string.Equals(n.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase)) return asm.GetManifestResourceStream(n);
            return null;
        }
    }


    public class AssemblyPart : DependencyObject
    {
        private static readonly Dictionary<string, Assembly> _loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        static AssemblyPart()
        {
            // let the runtime find assemblies that came in as bytes
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => FindLoaded(new AssemblyName(e.Name).Name);
        }

        public string Source { get; set; }

        /// <summary>Loads an assembly from its bytes; an assembly of that name already loaded (in the process or
        /// by an earlier Load) is returned instead of loading a second copy.</summary>
        public Assembly Load(Stream assemblyStream)
        {
            if (assemblyStream == null) throw new ArgumentNullException("assemblyStream");
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream()) { assemblyStream.CopyTo(ms); bytes = ms.ToArray(); }
            string name;
            try
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                using (System.Reflection.PortableExecutable.PEReader pe = new System.Reflection.PortableExecutable.PEReader(ms))
                {
                    System.Reflection.Metadata.MetadataReader md = System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe);
                    name = md.GetString(md.GetAssemblyDefinition().Name);
                }
            }
            catch (Exception e) { throw new BadImageFormatException("Not an assembly.", e); }
            lock (_loaded)
            {
                Assembly a = FindLoaded(name) ?? FromApplication(name);
                if (a != null) return a;
                a = Assembly.Load(bytes);
                _loaded[name] = a;
                return a;
            }
        }

        /// <summary>An assembly the running program itself ships (its trusted assemblies): its code binds to that copy,
        /// so a download of the same name is not loaded a second time.</summary>
        private static Assembly FromApplication(string name)
        {
            string tpa = AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string;
            if (tpa == null) return null;
            foreach (string f in tpa.Split(Path.PathSeparator))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    return Assembly.Load(new AssemblyName(name));
            return null;
        }

        internal static Assembly FindLoaded(string name)
        {
            lock (_loaded)
            {
                Assembly a;
                if (_loaded.TryGetValue(name, out a)) return a;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }
    }

    public sealed class AssemblyPartCollection : PresentationFrameworkCollection<AssemblyPart> { }

}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public string ContentType { get; private set; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        private readonly Content _content = new Content();
        internal Uri SourceValue;
        internal IDictionary<string, string> InitParamsValue = new Dictionary<string, string>();

        /// <summary>The URI of the XAP (the host stand-in sets it with StandInHost.XapUri).</summary>
        public Uri Source { get { return SourceValue; } }
        public Content Content { get { return _content; } }
        public IDictionary<string, string> InitParams { get { return InitParamsValue; } }
        /// <summary>
        /// This is always true here, even before the host has loaded, unlike Silverlight.
        /// </summary>
        public bool IsLoaded { get { return true; } }
        public string NavigationState { get; set; }
        /// <summary>
        /// Each read builds a new Settings, so a value set through Host.Settings (MaxFrameRate,
        /// EnableFrameRateCounter) is lost at once, unlike Silverlight, where these settings belong
        /// to the plug-in.
        /// </summary>
        public Settings Settings { get { return new Settings(); } }
        /// <summary>
        /// This is always White here, unlike Silverlight, which returns the plug-in's own
        /// background color.
        /// </summary>
        public Media.Color Background { get { return Media.Colors.White; } }
    }

    public sealed class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
        public bool EnableRedrawRegions { get; set; }
        public int MaxFrameRate { get; set; }
        public bool Windowless { get { return false; } }
    }

    public sealed class Content
    {
        private double _w = 1024, _h = 768;
        private bool _full;
        public double ActualWidth { get { return _w; } }
        public double ActualHeight { get { return _h; } }
        public bool IsFullScreen
        {
            get { return _full; }
            set { if (_full == value) return; _full = value; if (FullScreenChanged != null) FullScreenChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// This is always 1 here and Zoomed is never raised, unlike Silverlight, which follows the
        /// browser's zoom.
        /// </summary>
        public double ZoomFactor { get { return 1; } }
        public event EventHandler Resized;
        public event EventHandler FullScreenChanged;
        public event EventHandler Zoomed;

        /// <summary>The plug-in's size changes (the host stand-in calls this).</summary>
        internal void Resize(double width, double height)
        {
            _w = width; _h = height;
            if (Resized != null) Resized(this, EventArgs.Empty);
        }
    }
}
