// Host stand-in: the Silverlight plug-in in its hosting web page. Not the real plug-in: it serves ClientBin over HTTP
// (WebServer), loads an Application class from an assembly there into this process, starts it through the
// Silverlight stand-in's StandInHost with the page's init parameters, plays the page script (PageScript) and carries
// out a user's actions given as text commands (Command). Usable in-process (tests) and from Program (a console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Browser;

namespace SilverlightHost
{
    public sealed class HostOptions
    {
        public string ClientBin;
        public int Port = 8080;
        /// <summary>"Assembly:Type" of the Application class.</summary>
        public string App = "Syriren:Syriren.App";
        public Dictionary<string, string> InitParams = new Dictionary<string, string>();
        public string DataFolder = "host-data";
        /// <summary>The service stand-in's data folder, whose accounts the page's SyrirenLogin and account functions use.</summary>
        public string ServiceData = "coreservice-data";
        public string Lang;
        /// <summary>The page address's query (without "?"), e.g. port=4510 for the core port the sign-in reads.</summary>
        public string Query;
        /// <summary>Print each HTTP request served.</summary>
        public bool LogHttp = true;

        public const string Usage =
            "SilverlightHost [--clientbin <folder>] [--port <n>|0] [--app <Assembly>:<Type>] [--init k=v,k2=v2]\n" +
            "                [--data <folder>] [--lang CN|EN] [--service-data <folder>] [--query k=v&k2=v2]\n" +
            "  --clientbin  the XAP folder to serve (default: ClientBin here or in a parent folder)\n" +
            "  --port       HTTP port on 127.0.0.1 (default 8080; 0 = any free port)\n" +
            "  --app        the Application class (default Syriren:Syriren.App, from Syriren.dll in ClientBin)\n" +
            "  --init       the plug-in's init parameters, e.g. debug=true\n" +
            "  --data       the page's data folder (page.json, isolated storage; default ./host-data)\n" +
            "  --lang       defines the page's LANG variable (otherwise it is undefined)\n" +
            "  --service-data  the service stand-in's data folder (its --data; default ./coreservice-data): the page's accounts\n" +
            "  --query      the query of the page's address, e.g. port=4510 (the core port the sign-in reads)\n" +
            "  --quiet-http do not print the HTTP requests served";

        public static HostOptions Parse(string[] args)
        {
            HostOptions o = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                Func<string> next = () =>
                {
                    if (i + 1 >= args.Length) throw new ArgumentException(a + " needs a value");
                    return args[++i];
                };
                switch (a)
                {
                    case "--clientbin": o.ClientBin = next(); break;
                    case "--port": o.Port = int.Parse(next(), CultureInfo.InvariantCulture); break;
                    case "--app": o.App = next(); break;
                    case "--data": o.DataFolder = next(); break;
                    case "--lang": o.Lang = next(); break;
                    case "--service-data": o.ServiceData = next(); break;
                    case "--query": o.Query = next(); break;
                    case "--quiet-http": o.LogHttp = false; break;
                    case "--help": case "-h": throw new ArgumentException("usage:");
                    case "--init":
                        foreach (string kv in next().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int eq = kv.IndexOf('=');
                            if (eq < 0) o.InitParams[kv.Trim()] = "";
                            else o.InitParams[kv.Substring(0, eq).Trim()] = kv.Substring(eq + 1).Trim();
                        }
                        break;
                    default: throw new ArgumentException("unknown option " + a);
                }
            }
            return o;
        }
    }

    public sealed class Host : IDisposable
    {
        private static readonly object _resolveSync = new object();
        private static bool _resolverAdded;
        private static string _resolveFolder;

        private readonly HostOptions _options;
        private readonly TextWriter _out;
        private readonly List<string> _lines = new List<string>();
        private readonly List<string> _pageCalls = new List<string>();
        private WebServer _web;
        private PageScript _page;
        private Type _appType;
        private string _oldIsoStore;
        private bool _isoStoreSet;
        private Action<Exception> _unhandled;
        private readonly UserActions _user;
        private readonly Dialogs _dialogs;

        public Host(HostOptions options, TextWriter output)
        {
            _options = options ?? new HostOptions();
            _out = output;
            _user = new UserActions(this);
            _dialogs = new Dialogs(this);
        }

        public string ClientBin { get; private set; }
        public string DataFolder { get; private set; }
        public Uri BaseUri { get { return _web.BaseUri; } }
        public Uri XapUri { get; private set; }
        public PageScript Page { get { return _page; } }
        public Application App { get; private set; }
        /// <summary>How many times the application was started (1 + reloads).</summary>
        public int Starts { get; private set; }
        public bool Stopped { get; private set; }

        /// <summary>The page-script calls so far ("SLPageLoaded", "alert text", "navigate url", ...).</summary>
        public IList<string> PageCalls { get { lock (_pageCalls) return new List<string>(_pageCalls); } }

        /// <summary>Everything printed so far.</summary>
        public string Output { get { lock (_lines) return string.Join("\n", _lines); } }

        // ---- output ----
        internal void Print(string line)
        {
            lock (_lines)
            {
                _lines.Add(line);
                if (_out != null) { _out.WriteLine(line); _out.Flush(); }
            }
        }

        /// <summary>A page-script call: recorded and printed as "page: ...".</summary>
        internal void Record(string call)
        {
            lock (_pageCalls) _pageCalls.Add(call);
            Print("page: " + call);
        }

        // ---- start / stop ----
        public void Start()
        {
            ClientBin = Path.GetFullPath(_options.ClientBin ?? FindClientBin());
            if (!Directory.Exists(ClientBin)) Print("host: warning: no folder " + ClientBin + " (build the solution first)");
            DataFolder = Path.GetFullPath(_options.DataFolder ?? "host-data");
            Directory.CreateDirectory(DataFolder);

            // the plug-in's isolated storage lives with the page's data, unless SYRIREN_ISOSTORE says otherwise
            _oldIsoStore = Environment.GetEnvironmentVariable("SYRIREN_ISOSTORE");
            if (string.IsNullOrEmpty(_oldIsoStore))
            {
                Environment.SetEnvironmentVariable("SYRIREN_ISOSTORE", Path.Combine(DataFolder, "isostore"));
                _isoStoreSet = true;
            }
            StandInHost.ReloadIsolatedStorage();

            _web = new WebServer(ClientBin, _options.Port);
            if (_options.LogHttp) _web.Log = l => Print("http: " + l);
            _web.Start();

            string[] app = _options.App.Split(':');
            if (app.Length != 2) throw new ArgumentException("--app wants <Assembly>:<Type>, not " + _options.App);
            XapUri = new Uri(_web.BaseUri, "ClientBin/" + app[0] + ".xap");
            _page = new PageScript(this, DataFolder, new Uri(_web.BaseUri, "index.html" + (string.IsNullOrEmpty(_options.Query) ? "" : "?" + _options.Query)), _options.Lang);
            _page.ServiceDataFolder = Path.GetFullPath(_options.ServiceData);

            lock (_resolveSync)
            {
                _resolveFolder = ClientBin;
                if (!_resolverAdded) { AssemblyLoadContext.Default.Resolving += Resolve; _resolverAdded = true; }
            }
            _unhandled = e => Print("error: " + e.GetType().Name + ": " + e.Message + Where(e));
            Deployment.UnhandledException += _unhandled;

            StandInHost.XapFolder = ClientBin;
            StandInHost.XapUri = XapUri;
            StandInHost.PageScript = _page;
            Deployment.Current.EntryPointAssembly = app[0];
            Deployment.Current.EntryPointType = app[1];

            Print("host: serving " + ClientBin + " at " + new Uri(_web.BaseUri, "ClientBin/"));
            Print("host: page " + _page.DocumentUri + ", XAP " + XapUri);
            try
            {
                Assembly asm = LoadFromClientBin(app[0]);
                _appType = asm.GetType(app[1], true);
                if (!typeof(Application).IsAssignableFrom(_appType)) throw new ArgumentException(app[1] + " is not an Application");
            }
            catch (Exception e)
            {
                Print("host: error: cannot load the application " + _options.App + ": " + e.Message);
                throw;
            }
            StartApp();
            Settle();
        }

        private static string Where(Exception e)
        {
            if (e.StackTrace == null) return "";
            string first = e.StackTrace.Split('\n')[0].Trim();
            return " (" + first + ")";
        }

        private static string FindClientBin()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string c = Path.Combine(d.FullName, "ClientBin");
                    if (Directory.Exists(c)) return c;
                }
            return "ClientBin";
        }

        /// <summary>Creates the Application (on the UI thread) and raises Startup with the init parameters.</summary>
        private void StartApp()
        {
            Starts++;
            Dictionary<string, string> init = new Dictionary<string, string>(_options.InitParams);
            try
            {
                App = StandInHost.Start(() => (Application)Activator.CreateInstance(_appType), init);
                Print("host: started " + _appType.FullName + (init.Count == 0 ? "" : " with " + Join(init)) + (Starts > 1 ? " (reload " + (Starts - 1) + ")" : ""));
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null && (inner is TargetInvocationException)) inner = inner.InnerException;
                Print("host: error: the application failed to start: " + inner.GetType().Name + ": " + inner.Message + Where(inner));
            }
        }

        private static string Join(Dictionary<string, string> d)
        {
            List<string> l = new List<string>();
            foreach (KeyValuePair<string, string> kv in d) l.Add(kv.Key + "=" + kv.Value);
            return string.Join(",", l);
        }

        /// <summary>The page reloads the plug-in (LoadingMainSL, navigating to itself): after the current work on the
        /// UI thread, the application is taken down and a new instance started, reading isolated storage again.</summary>
        internal void ReloadLater()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Reload());
        }

        /// <summary>
        /// A real page reload starts a fresh plug-in. This one stays in the same process and starts
        /// the already loaded _appType again, so static state in the XAP's assemblies, and every
        /// assembly loaded so far, carries over into the new instance.
        /// </summary>
        public void Reload()
        {
            if (Stopped) return;
            Print("host: reloading the plug-in");
            StandInHost.Unload();
            StandInHost.XapUri = XapUri;
            StartApp();
        }

        /// <summary>The page calls a scriptable member later, as script run from an event does.</summary>
        internal void CallScriptableLater(string key, string member, params object[] args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try { CallScriptable(key, member, args); }
                catch (Exception e) { Print("error: " + key + "." + member + ": " + Unwrap(e).Message); }
            });
        }

        /// <summary>The page calls a [ScriptableMember] of a registered object; missing trailing arguments are "".</summary>
        public object CallScriptable(string key, string member, params object[] args)
        {
            object target = StandInHost.GetScriptableObject(key);
            if (target == null) throw new InvalidOperationException("no scriptable object \"" + key + "\" is registered (registered: " + string.Join(", ", StandInHost.ScriptableObjects) + ")");
            int want = -1;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ScriptableMemberAttribute a = (ScriptableMemberAttribute)Attribute.GetCustomAttribute(m, typeof(ScriptableMemberAttribute));
                if (a == null || (a.ScriptAlias ?? m.Name) != member) continue;
                int n = m.GetParameters().Length;
                if (n == args.Length) { want = n; break; }
                if (n > args.Length && (want < 0 || n < want)) want = n;
            }
            if (want > args.Length)
            {
                object[] padded = new object[want];
                Array.Copy(args, padded, args.Length);
                for (int i = args.Length; i < want; i++) padded[i] = "";
                args = padded;
            }
            return StandInHost.CallScriptable(key, member, args);
        }

        internal static Exception Unwrap(Exception e)
        {
            while (e.InnerException != null && (e is TargetInvocationException || e is AggregateException)) e = e.InnerException;
            return e;
        }

        /// <summary>Lets the UI thread run what is queued (Loaded, Completed, posted work), a few rounds.</summary>
        /// <summary>Lets the UI work run; until the application has shown its root visual (it may first download
        /// assemblies), for up to 10 s.</summary>
        public void Settle()
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (true)
            {
                for (int i = 0; i < 4; i++) StandInHost.Drain();
                if (DateTime.Now > end || StandInHost.Run(() => Application.Current != null && Application.Current.RootVisual != null)) return;
                Thread.Sleep(20);
            }
        }

        public void Stop()
        {
            if (Stopped) return;
            Stopped = true;
            try { StandInHost.Unload(); } catch (Exception e) { Print("host: " + Unwrap(e).Message); }
            if (StandInHost.PageScript == _page) StandInHost.PageScript = null;
            if (_unhandled != null) Deployment.UnhandledException -= _unhandled;
            if (_web != null) _web.Dispose();
            lock (_resolveSync) if (_resolveFolder == ClientBin) _resolveFolder = null;
            if (_isoStoreSet) { Environment.SetEnvironmentVariable("SYRIREN_ISOSTORE", _oldIsoStore); StandInHost.ReloadIsolatedStorage(); }
            Print("host: stopped");
        }

        public void Dispose() { Stop(); }

        // ---- assemblies from ClientBin ----
        private static Assembly Loaded(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        private static string FileIn(string folder, string file)
        {
            if (folder == null || !Directory.Exists(folder)) return null;
            string exact = Path.Combine(folder, file);
            if (File.Exists(exact)) return exact;
            foreach (string f in Directory.GetFiles(folder))
                if (string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        /// <summary>An assembly of the XAP: the one already loaded under that name, else the file in ClientBin.</summary>
        internal Assembly LoadFromClientBin(string name)
        {
            Assembly a = Loaded(name);
            if (a != null) return a;
            // The assembly is read from a loose name.dll file in ClientBin, not from inside the
            // .xap package that the real plug-in downloads. An assembly already loaded under that
            // name in the process is used instead of the file.
            string f = FileIn(ClientBin, name + ".dll");
            if (f == null) throw new FileNotFoundException(name + ".dll is not in " + ClientBin);
            return AssemblyLoadContext.Default.LoadFromAssemblyPath(f);
        }

        /// <summary>The plug-in finds the XAP's assemblies (and satellites) in ClientBin when the code needs them.</summary>
        private static Assembly Resolve(AssemblyLoadContext ctx, AssemblyName name)
        {
            string folder;
            lock (_resolveSync) folder = _resolveFolder;
            if (folder == null) return null;
            bool satellite = !string.IsNullOrEmpty(name.CultureName) && name.Name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase);
            if (!satellite)
            {
                // Any assembly already loaded under the same simple name is returned, whatever its
                // version. Files load into the default context, which is shared with the host
                // program itself, so the XAP's assemblies and the host's are not kept apart.
                Assembly a = Loaded(name.Name);
                if (a != null) return a;
            }
            string f = satellite ? FileIn(Path.Combine(folder, name.CultureName), name.Name + ".dll") : FileIn(folder, name.Name + ".dll");
            return f == null ? null : ctx.LoadFromAssemblyPath(f);
        }

        // ---- commands ----
        public const string CommandHelp =
            "commands (a user acting on the page):\n" +
            "  <Object>.<Member> [args]   page script calls a scriptable member, e.g. SL.Call PortMap \"\"  /  SL.Call Language CN\n" +
            "  tree [name]                the visual tree (root visual and open popups): name, type, shown values\n" +
            "  click <name>               click an element (buttons: Click; others: focus a control, mouse down/up); dblclick <name>\n" +
            "  type <name> <text>         focus a text box and type text (replaces its text); a slider: drag it to that value\n" +
            "  select <name> <index|text> select an item of a list/combo/tab control\n" +
            "  check <name> [true|false]  check or uncheck a check box / radio button\n" +
            "  key <name> <Key>           press and release a key (Enter, Delete, Escape, ..) on an element\n" +
            "  close <name>               close a window, pop or popup by name\n" +
            "  wait <ms>                  let timers run for a while\n" +
            "  answer ok|cancel           the answer to the next message box (else OK)\n" +
            "  pick <path>                the file the next file picker chooses (else Cancel)\n" +
            "  page                       the page's state (address, LANG, cookies, page-script calls)\n" +
            "  reload                     reload the page (the plug-in restarts)\n" +
            "  quit\n" +
            "a <name> may be outer/inner (inner under the element named outer), name#N (the N-th element of that name),\n" +
            "or an unnamed element's type name as the tree shows it";

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Command(string line)
        {
            int from;
            lock (_lines) from = _lines.Count;
            try { Execute(line); }
            catch (Exception e)
            {
                Exception inner = Unwrap(e);
                if (inner is ArgumentException || inner is FormatException) Print("error: " + inner.Message);
                else Print("error: " + inner.GetType().Name + ": " + inner.Message + Where(inner));
            }
            lock (_lines) return string.Join("\n", _lines.GetRange(from, _lines.Count - from));
        }

        private void Execute(string line)
        {
            List<string> t = Tokenize(line);
            if (t.Count == 0) return;
            string cmd = t[0];
            string a1 = t.Count > 1 ? t[1] : null;
            string rest = t.Count > 2 ? string.Join(" ", t.GetRange(2, t.Count - 2)) : null;
            int dot = cmd.IndexOf('.');
            if (dot > 0 && dot < cmd.Length - 1)
            {
                object[] args = t.GetRange(1, t.Count - 1).ToArray();
                object r = CallScriptable(cmd.Substring(0, dot), cmd.Substring(dot + 1), args);
                Settle();
                if (r != null) Print("=> " + UserActions.Describe(r));
                return;
            }
            switch (cmd.ToLowerInvariant())
            {
                case "help": case "?": Print(CommandHelp); return;
                case "tree": _user.Tree(a1); return;
                case "click": Need(a1, "click <name>"); _user.Click(a1, 1); break;
                case "dblclick": Need(a1, "dblclick <name>"); _user.Click(a1, 2); break;
                case "type": Need(a1, "type <name> <text>"); _user.TypeText(a1, rest ?? ""); break;
                case "select": Need(a1, "select <name> <index|text>"); Need(rest, "select <name> <index|text>"); _user.Select(a1, rest); break;
                case "check": Need(a1, "check <name> [true|false]"); _user.Check(a1, rest == null || rest.ToLowerInvariant() != "false"); break;
                case "key": Need(a1, "key <name> <Key>"); Need(rest, "key <name> <Key>"); _user.Press(a1, rest); break;
                case "close": Need(a1, "close <name>"); _user.Close(a1); break;
                case "answer": _dialogs.AddAnswer(a1); return;
                case "pick": Need(a1, "pick <path>"); _dialogs.AddPick(rest == null ? a1 : a1 + " " + rest); return;
                case "wait":
                    {
                        int ms = a1 == null ? 500 : int.Parse(a1, CultureInfo.InvariantCulture);
                        Thread.Sleep(ms);
                        break;
                    }
                case "page": PrintPage(); return;
                case "reload": Reload(); break;
                case "quit": case "exit": Stop(); return;
                default: Print("unknown command " + cmd + " (help lists them)"); return;
            }
            Settle();
        }

        private static void Need(string v, string usage) { if (v == null) throw new ArgumentException("usage: " + usage); }

        private void PrintPage()
        {
            Print("page: address " + _page.DocumentUri);
            Print("page: LANG " + (_page.Lang ?? "(undefined)"));
            Print("page: cookie " + _page.Cookies);
            Print("page: plug-in " + (_page.PluginHidden ? "hidden" : "shown") + ", started " + Starts + " time(s)");
            Print("page: scriptable objects " + string.Join(", ", StandInHost.ScriptableObjects));
            Print("page: calls " + string.Join(" | ", PageCalls));
        }

        /// <summary>Words separated by spaces; "double quotes" keep spaces ("" is an empty word).</summary>
        internal static List<string> Tokenize(string line)
        {
            List<string> l = new List<string>();
            StringBuilder b = new StringBuilder();
            bool inQ = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"') { inQ = !inQ; any = true; continue; }
                if (!inQ && char.IsWhiteSpace(c)) { if (any) { l.Add(b.ToString()); b.Clear(); any = false; } continue; }
                b.Append(c); any = true;
            }
            if (any) l.Add(b.ToString());
            return l;
        }
    }
}
