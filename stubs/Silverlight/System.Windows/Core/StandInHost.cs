// Silverlight stand-in: the hooks the host stand-in (the "browser plug-in") uses. Not a Silverlight type: Silverlight's
// plug-in did these things from native code. Everything here runs the work on the UI dispatcher.
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows
{
    public static class StandInHost
    {
        private static Uri _xap;

        /// <summary>The hosting page's script (HtmlPage talks to it).</summary>
        public static IPageScript PageScript { get; set; }

        /// <summary>The XAP's address: Application.Host.Source, and the base of relative WebClient URIs.</summary>
        public static Uri XapUri
        {
            get { return _xap; }
            set { _xap = value; if (Application.Current != null) Application.Current.Host.SourceValue = value; }
        }

        /// <summary>The local folder the XAP is served from (for GetResourceStream of a relative URI).</summary>
        public static string XapFolder { get; set; }

        /// <summary>Runs work on the UI thread and waits for it; exceptions come back to the caller.</summary>
        public static T Run<T>(Func<T> work)
        {
            Threading.Dispatcher d = Deployment.Current.Dispatcher;
            if (d.CheckAccess()) return work();
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                d.BeginInvoke(() => { try { result = work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new Reflection.TargetInvocationException(error.Message, error);
            return result;
        }

        public static void Run(Action work) { Run<object>(() => { work(); return null; }); }

        /// <summary>Waits until the UI queue has run everything posted before this call (Loaded, Completed, ...).</summary>
        public static void Drain() { Run(() => { }); Run(() => { }); }

        /// <summary>Creates the application (on the UI thread), sets the XAP address and raises Startup.</summary>
        public static Application Start(Func<Application> create, IDictionary<string, string> initParams)
        {
            return Run(() =>
            {
                Application app = create();
                app.Host.SourceValue = _xap;
                if (initParams != null) app.Host.InitParamsValue = initParams;
                app.RaiseStartup(initParams);
                return app;
            });
        }

        public static void Exit() { Run(() => { if (Application.Current != null) Application.Current.RaiseExit(); }); }

        /// <summary>The page calls a scriptable member, e.g. CallScriptable("SL", "Call", "PortMap", "").</summary>
        public static object CallScriptable(string scriptKey, string member, params object[] args)
        {
            return Run(() => HtmlPage.CallScriptable(scriptKey, member, args));
        }

        /// <summary>The names registered with HtmlPage.RegisterScriptableObject.</summary>
        public static ICollection<string> ScriptableObjects { get { lock (HtmlPage.Scriptables) return new List<string>(HtmlPage.Scriptables.Keys); } }

        public static void RaiseHtmlEvent(bool onDocument, string eventName, IDictionary<string, object> eventObject)
        {
            Run(() => { if (onDocument) HtmlPage.Document.Raise(eventName, eventObject); else HtmlPage.Window.Raise(eventName, eventObject); });
        }

        public static void ResizeContent(double width, double height) { Run(() => Application.Current.Host.Content.Resize(width, height)); }

        // ---- user input ----
        public static void Click(ButtonBase button) { Run(() => button.PerformClick()); }

        public static void MouseDown(UIElement e, Point position, int clickCount)
        {
            Run(() => e.RaiseRouted("MouseLeftButtonDown", new MouseButtonEventArgs(position, clickCount)));
        }

        public static void MouseUp(UIElement e, Point position)
        {
            Run(() => e.RaiseRouted("MouseLeftButtonUp", new MouseButtonEventArgs(position, 1)));
        }

        public static void MouseMove(UIElement e, Point position) { Run(() => e.RaiseRouted("MouseMove", new MouseEventArgs(position))); }
        public static void MouseEnter(UIElement e, Point position) { Run(() => e.RaiseRouted("MouseEnter", new MouseEventArgs(position))); }
        public static void MouseLeave(UIElement e, Point position) { Run(() => e.RaiseRouted("MouseLeave", new MouseEventArgs(position))); }
        public static void MouseWheel(UIElement e, Point position, int delta) { Run(() => e.RaiseRouted("MouseWheel", new MouseWheelEventArgs(position, delta))); }

        public static void Key(UIElement e, Key key, ModifierKeys modifiers)
        {
            Run(() =>
            {
                Keyboard.Modifiers = modifiers;
                try
                {
                    e.RaiseRouted("KeyDown", new KeyEventArgs(key, (int)key));
                    e.RaiseRouted("KeyUp", new KeyEventArgs(key, (int)key));
                }
                finally { Keyboard.Modifiers = ModifierKeys.None; }
            });
        }

        /// <summary>Where an element is, relative to the root (Canvas.Left/Top, Margin, translations).</summary>
        public static Point PositionOf(UIElement e) { return UIElement.OffsetToRoot(e); }

        /// <summary>Whether an element is in the live tree (under the root visual or an open Popup).</summary>
        public static bool IsLive(UIElement e) { return e.IsLive; }

        /// <summary>The open popups, topmost last.</summary>
        public static IList<Popup> OpenPopups { get { lock (Popup.OpenPopups) return new List<Popup>(Popup.OpenPopups); } }

        /// <summary>The children an element holds in the stand-in's tree (Popup: its child).</summary>
        public static IList<UIElement> ChildrenOf(UIElement e)
        {
            List<UIElement> l = new List<UIElement>(e.VisualChildren);
            Popup p = e as Popup;
            if (p != null && p.Child != null) l.Add(p.Child);
            return l;
        }

        /// <summary>The states VisualStateManager.GoToState recorded for a control.</summary>
        public static IList<string> VisualStates(Control c) { return VisualStateManager.GetRecordedStates(c); }

        /// <summary>Forgets the isolated-storage settings held in memory, as a restart of the plug-in does.</summary>
        public static void ReloadIsolatedStorage() { IsolatedStorageSettings.Reset(); }

        // ---- hooks for the host stand-in (stubs/SilverlightHost) ----

        /// <summary>The object registered under a script key (HtmlPage.RegisterScriptableObject), or null.</summary>
        public static object GetScriptableObject(string scriptKey)
        {
            object o;
            lock (HtmlPage.Scriptables) return HtmlPage.Scriptables.TryGetValue(scriptKey, out o) ? o : null;
        }

        /// <summary>The user gives an element the focus: GotFocus on it (LostFocus on the one that had it).</summary>
        public static void Focus(UIElement e)
        {
            Run(() =>
            {
                UIElement old = _focused;
                _focused = e;
                if (old != null && old != e) old.RaiseRouted("LostFocus", new RoutedEventArgs { OriginalSource = old });
                if (old != e) e.RaiseRouted("GotFocus", new RoutedEventArgs { OriginalSource = e });
            });
        }

        private static UIElement _focused;

        /// <summary>Takes the running application down as the plug-in does when the page reloads or removes it:
        /// Exit is raised, the root visual leaves the live tree, open popups close, the page's scriptable objects
        /// are forgotten and isolated storage is read again on next use. (DispatcherTimers the old application
        /// left running are not stopped: the stand-in keeps no list of them.)</summary>
        public static void Unload()
        {
            Run(() =>
            {
                Application app = Application.Current;
                if (app != null)
                {
                    try { app.RaiseExit(); } catch (Exception e) { Deployment.RaiseUnhandled(e); }
                    if (app.RootVisual != null) app.RootVisual.SetLive(false);
                }
                foreach (Popup p in OpenPopups) { try { p.IsOpen = false; } catch (Exception e) { Deployment.RaiseUnhandled(e); } }
                lock (HtmlPage.Scriptables) HtmlPage.Scriptables.Clear();
                UIElement.Captured = null;
                _focused = null;
                try { IsolatedStorageSettings.SaveOnClose(); } catch (Exception e) { Deployment.RaiseUnhandled(e); }
                IsolatedStorageSettings.Reset();
            });
        }
    }
}
