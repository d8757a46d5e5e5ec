// Silverlight stand-in: System.Windows.Browser (HtmlPage, HtmlWindow, HtmlDocument, ScriptObject, scriptable
// attributes). Not Silverlight's code: there is no browser; every call goes to the page-script object the host
// stand-in sets (StandInHost.PageScript, an IPageScript), which does what the hosting page's JavaScript would do.
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace System.Windows.Browser
{
    /// <summary>The hosting page's script, as the host stand-in plays it (not a Silverlight type).</summary>
    public interface IPageScript
    {
        /// <summary>The address of the hosting page.</summary>
        Uri DocumentUri { get; }
        /// <summary>Calls the page's JavaScript function <paramref name="name"/> (window[name](args...)).</summary>
        object Invoke(string name, object[] args);
        /// <summary>window.eval(code).</summary>
        object Eval(string code);
        /// <summary>window[name] (a global variable, "navigator", ...). An IDictionary&lt;string, object&gt; is seen as a script object.</summary>
        object GetProperty(string name);
        void SetProperty(string name, object value);
        /// <summary>document.cookie: reading gives "k=v; k2=v2", writing sets one cookie ("k=v; expires=...").</summary>
        string Cookies { get; set; }
        void Alert(string message);
        bool Confirm(string message);
        void Navigate(Uri uri, string target, string targetFeatures);
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
        public ScriptableMemberAttribute() { EnableCreateableTypes = true; }
        public string ScriptAlias { get; set; }
        public bool EnableCreateableTypes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class ScriptableTypeAttribute : Attribute { }

    public static class HtmlPage
    {
        private static readonly HtmlWindow _window = new HtmlWindow();
        private static readonly HtmlDocument _document = new HtmlDocument();
        private static readonly HtmlElement _plugin = new HtmlElement("object", "silverlightControl");
        internal static readonly Dictionary<string, object> Scriptables = new Dictionary<string, object>();

        internal static IPageScript Script
        {
            get
            {
                IPageScript s = StandInHost.PageScript;
                if (s == null) throw new InvalidOperationException("The HTML bridge is not enabled (no page script).");
                return s;
            }
        }

        public static HtmlWindow Window { get { return _window; } }
        public static HtmlDocument Document { get { return _document; } }
        public static HtmlElement Plugin { get { return _plugin; } }
        public static bool IsEnabled { get { return StandInHost.PageScript != null; } }
        /// <summary>
        /// Always true in this stub, whereas Silverlight reports whether a popup may be opened from
        /// the plug-in's settings and the current user action.
        /// </summary>
        public static bool IsPopupWindowAllowed { get { return true; } }
        public static BrowserInformation BrowserInformation { get { return new BrowserInformation(); } }

        public static void RegisterScriptableObject(string scriptKey, object instance)
        {
            if (scriptKey == null) throw new ArgumentNullException("scriptKey");
            if (instance == null) throw new ArgumentNullException("instance");
            lock (Scriptables) Scriptables[scriptKey] = instance;
        }

        /// <summary>
        /// Does nothing here, so page script cannot create the type; Silverlight registers it so
        /// script can create instances of it.
        /// </summary>
        public static void RegisterCreateableType(string scriptAlias, Type type) { }

        /// <summary>
        /// Silverlight opens a new browser window and returns it; this stub only navigates the
        /// hosting page with the given target, ignores the options, and returns the page's own
        /// window.
        /// </summary>
        public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
        {
            Script.Navigate(navigateToUri, target, null);
            return _window;
        }

        /// <summary>The page calls a [ScriptableMember] of a registered object (the host stand-in's "SL.Call").</summary>
        internal static object CallScriptable(string scriptKey, string member, object[] args)
        {
            object o;
            lock (Scriptables) if (!Scriptables.TryGetValue(scriptKey, out o)) throw new InvalidOperationException("No scriptable object " + scriptKey);
            foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ScriptableMemberAttribute a = (ScriptableMemberAttribute)Attribute.GetCustomAttribute(m, typeof(ScriptableMemberAttribute));
                if (a == null || (a.ScriptAlias ?? m.Name) != member) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != (args == null ? 0 : args.Length)) continue;
                object[] conv = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) conv[i] = Markup.XamlConvert.Coerce(args[i], ps[i].ParameterType);
                return m.Invoke(o, conv);
            }
            throw new MissingMethodException(scriptKey + "." + member);
        }
    }

    public sealed class BrowserInformation
    {
        public string Name { get { return "Netscape"; } }
        public string UserAgent { get { return "Mozilla/5.0 (Syriren host stand-in)"; } }
        public string Platform { get { return "Linux"; } }
        public bool CookiesEnabled { get { return true; } }
        public Version BrowserVersion { get { return new Version(5, 0); } }
        public string ProductName { get { return "Syriren host stand-in"; } }
        public string ProductVersion { get { return "1.0"; } }
    }

    public sealed class HtmlPopupWindowOptions
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
    }

    public class ScriptObject
    {
        private readonly IDictionary<string, object> _props;
        internal ScriptObject() { }
        internal ScriptObject(IDictionary<string, object> props) { _props = props; }

        public object ManagedObject { get { return null; } }

        public virtual object GetProperty(string name)
        {
            if (_props == null) return null;
            object v;
            return _props.TryGetValue(name, out v) ? Wrap(v) : null;
        }

        public object GetProperty(int index) { return GetProperty(index.ToString()); }

        public virtual void SetProperty(string name, object value) { if (_props != null) _props[name] = value; }
        public void SetProperty(int index, object value) { SetProperty(index.ToString(), value); }

        public virtual object Invoke(string name, params object[] args)
        {
            object f = _props == null ? null : GetProperty(name);
            Delegate d = f as Delegate;
            return d == null ? null : Wrap(d.DynamicInvoke(new object[] { args }));
        }

        /// <summary>
        /// Always null here; Silverlight calls the script object itself as a function.
        /// </summary>
        public virtual object InvokeSelf(params object[] args) { return null; }

        public T ConvertTo<T>() { return (T)Markup.XamlConvert.Coerce(this, typeof(T)); }

        internal static object Wrap(object v)
        {
            IDictionary<string, object> d = v as IDictionary<string, object>;
            return d != null ? new ScriptObject(d) : v;
        }
    }

    public class HtmlEventArgs : EventArgs
    {
        internal HtmlEventArgs(string type, ScriptObject eventObject) { EventType = type; EventObject = eventObject; }
        public string EventType { get; private set; }
        public ScriptObject EventObject { get; private set; }
        public HtmlObject Source { get; internal set; }
        public int ClientX { get; internal set; }
        public int ClientY { get; internal set; }
        public int OffsetX { get; internal set; }
        public int OffsetY { get; internal set; }
        public int ScreenX { get; internal set; }
        public int ScreenY { get; internal set; }
        public int CharacterCode { get; internal set; }
        public int KeyCode { get; internal set; }
        public bool CtrlKey { get; internal set; }
        public bool ShiftKey { get; internal set; }
        public bool AltKey { get; internal set; }
        /// <summary>
        /// Both methods do nothing here, whereas Silverlight cancels the DOM event's default action
        /// or stops its bubbling.
        /// </summary>
        public void PreventDefault() { }
        public void StopPropagation() { }
    }

    public abstract class HtmlObject : ScriptObject
    {
        private readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

        public bool AttachEvent(string eventName, EventHandler handler) { return Attach(eventName, handler); }
        public bool AttachEvent(string eventName, EventHandler<HtmlEventArgs> handler) { return Attach(eventName, handler); }
        public void DetachEvent(string eventName, EventHandler handler) { Detach(eventName, handler); }
        public void DetachEvent(string eventName, EventHandler<HtmlEventArgs> handler) { Detach(eventName, handler); }

        private bool Attach(string name, Delegate h)
        {
            lock (_handlers)
            {
                List<Delegate> l;
                if (!_handlers.TryGetValue(name, out l)) _handlers[name] = l = new List<Delegate>();
                l.Add(h);
            }
            return true;
        }

        private void Detach(string name, Delegate h)
        {
            lock (_handlers) { List<Delegate> l; if (_handlers.TryGetValue(name, out l)) l.Remove(h); }
        }

        /// <summary>The page raises a DOM event (the host stand-in calls this through StandInHost.RaiseHtmlEvent).</summary>
        internal void Raise(string name, IDictionary<string, object> eventObject)
        {
            List<Delegate> l;
            lock (_handlers) { if (!_handlers.TryGetValue(name, out l)) return; l = new List<Delegate>(l); }
            HtmlEventArgs e = new HtmlEventArgs(name.StartsWith("on") ? name.Substring(2) : name, new ScriptObject(eventObject ?? new Dictionary<string, object>())) { Source = this };
            foreach (Delegate d in l)
            {
                EventHandler plain = d as EventHandler;
                if (plain != null) plain(this, e); else ((EventHandler<HtmlEventArgs>)d)(this, e);
            }
        }
    }

    public sealed class HtmlWindow : HtmlObject
    {
        internal HtmlWindow() { }
        public void Alert(string alertText) { HtmlPage.Script.Alert(alertText); }
        public bool Confirm(string confirmText) { return HtmlPage.Script.Confirm(confirmText); }
        /// <summary>
        /// Returns null without asking, whereas Silverlight shows the browser's prompt dialog and
        /// returns the typed text.
        /// </summary>
        public string Prompt(string promptText) { return null; }
        public object Eval(string code) { return Wrap(HtmlPage.Script.Eval(code)); }
        public override object Invoke(string name, params object[] args) { return Wrap(HtmlPage.Script.Invoke(name, args ?? new object[0])); }
        public override object GetProperty(string name) { return Wrap(HtmlPage.Script.GetProperty(name)); }
        public override void SetProperty(string name, object value) { HtmlPage.Script.SetProperty(name, value); }
        public void Navigate(Uri navigateToUri) { HtmlPage.Script.Navigate(navigateToUri, "_self", null); }
        public HtmlWindow Navigate(Uri navigateToUri, string target) { HtmlPage.Script.Navigate(navigateToUri, target, null); return this; }
        public HtmlWindow Navigate(Uri navigateToUri, string target, string targetFeatures) { HtmlPage.Script.Navigate(navigateToUri, target, targetFeatures); return this; }
        /// <summary>
        /// Does nothing here; Silverlight moves the page to the given bookmark.
        /// </summary>
        public void NavigateToBookmark(string bookmark) { }
        public string CurrentBookmark { get { Uri u = HtmlPage.Script.DocumentUri; return u == null ? "" : u.Fragment.TrimStart('#'); } }
        /// <summary>
        /// Always null here; Silverlight creates a script object of the named type.
        /// </summary>
        public object CreateInstance(string typeName, params object[] args) { return null; }
    }

    public sealed class HtmlDocument : HtmlObject
    {
        internal HtmlDocument() { }
        public Uri DocumentUri { get { return HtmlPage.Script.DocumentUri; } }
        public string Cookies { get { return HtmlPage.Script.Cookies; } set { HtmlPage.Script.Cookies = value; } }
        public bool IsReady { get { return true; } }
        /// <summary>
        /// Each read gives a fresh element with no tie to the page, whereas Silverlight returns the
        /// document's actual body and root elements.
        /// </summary>
        public HtmlElement Body { get { return new HtmlElement("body", null); } }
        public HtmlElement DocumentElement { get { return new HtmlElement("html", null); } }

        public IDictionary<string, string> QueryString
        {
            get
            {
                Dictionary<string, string> q = new Dictionary<string, string>();
                Uri u = DocumentUri;
                if (u == null) return q;
                foreach (string pair in u.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string k = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                    q[k] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
                return q;
            }
        }

        public override object GetProperty(string name)
        {
            if (name == "cookie") return Cookies;
            if (name == "URL" || name == "location") return DocumentUri == null ? null : DocumentUri.AbsoluteUri;
            return base.GetProperty(name);
        }

        public override void SetProperty(string name, object value)
        {
            if (name == "cookie") { Cookies = Convert.ToString(value); return; }
            base.SetProperty(name, value);
        }

        /// <summary>
        /// Never null here, even for an id the page lacks: it gives a new, unattached div carrying
        /// that id, whereas Silverlight returns null when no element has the id.
        /// </summary>
        public HtmlElement GetElementById(string id) { return new HtmlElement("div", id); }
        public HtmlElement CreateElement(string tagName) { return new HtmlElement(tagName, null); }
        /// <summary>
        /// Both overloads do nothing here, whereas Silverlight submits the page's form.
        /// </summary>
        public void Submit() { }
        public void Submit(string formId) { }
    }

    public sealed class HtmlElement : HtmlObject
    {
        private readonly Dictionary<string, string> _attrs = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _style = new Dictionary<string, string>();
        internal HtmlElement(string tag, string id) { TagName = tag; Id = id; }
        public string TagName { get; private set; }
        public string Id { get; set; }
        public string CssClass { get; set; }
        /// <summary>
        /// Parent is always null and the child, focus and attribute members touch no page, unlike
        /// Silverlight, whose HtmlElement works on the live DOM element.
        /// </summary>
        public HtmlElement Parent { get { return null; } }
        public void AppendChild(HtmlElement element) { }
        public void RemoveChild(HtmlElement element) { }
        public void Focus() { }
        public string GetAttribute(string name) { string v; return _attrs.TryGetValue(name, out v) ? v : null; }
        public void SetAttribute(string name, string value) { _attrs[name] = value; }
        public void RemoveAttribute(string name) { _attrs.Remove(name); }
        public string GetStyleAttribute(string name) { string v; return _style.TryGetValue(name, out v) ? v : null; }
        public void SetStyleAttribute(string name, string value) { _style[name] = value; }
        public void RemoveStyleAttribute(string name) { _style.Remove(name); }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return url == null ? null : Uri.EscapeDataString(url).Replace("%20", "+"); }
        public static string UrlDecode(string url) { return url == null ? null : Uri.UnescapeDataString(url.Replace('+', ' ')); }
        public static string HtmlEncode(string html) { return Net.WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return Net.WebUtility.HtmlDecode(html); }
    }
}
