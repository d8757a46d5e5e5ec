// Host stand-in: what a user does on the page (look, click, type, select, check, close), done on the live tree of
// the Silverlight stand-in. Not a real plug-in: there is no screen; elements are found by x:Name (or a name given at
// run time) under the root visual and the open popups, and the tree is printed one element a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SilverlightHost
{
    internal sealed class UserActions
    {
        private readonly Host _host;

        public UserActions(Host host) { _host = host; }

        // ---- finding ----
        /// <summary>The tops a user sees: the open popups (topmost first) and the root visual.</summary>
        private static List<UIElement> Tops()
        {
            List<UIElement> l = new List<UIElement>();
            IList<Popup> pops = StandInHost.OpenPopups;
            for (int i = pops.Count - 1; i >= 0; i--) l.Add(pops[i]);
            Application app = Application.Current;
            if (app != null && app.RootVisual != null) l.Add(app.RootVisual);
            return l;
        }

        /// <summary>The element named name under top (an unnamed one by its type name, as the tree shows it); "name#N"
        /// is the N-th of several (from 1).</summary>
        private static UIElement FindUnder(UIElement top, string name)
        {
            int hash = name.LastIndexOf('#'), nth = 1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
            else nth = 1;
            Queue<UIElement> q = new Queue<UIElement>();
            q.Enqueue(top);
            while (q.Count > 0)
            {
                UIElement e = q.Dequeue();
                FrameworkElement fe = e as FrameworkElement;
                bool named = fe != null && (fe.Name == name || (string.IsNullOrEmpty(fe.Name) && e.GetType().Name == name));
                if (named && --nth == 0) return e;
                Popup p = e as Popup;
                if (p != null && !p.IsOpen && e != top) continue;
                foreach (UIElement c in StandInHost.ChildrenOf(e)) q.Enqueue(c);
            }
            FrameworkElement tf = top as FrameworkElement;
            object found = tf == null ? null : tf.FindName(name);
            UIElement u = found as UIElement;
            return u != null && StandInHost.IsLive(u) ? u : null;
        }

        /// <summary>An element by name; "outer/inner" finds inner under the element named outer.</summary>
        internal static UIElement Find(string path)
        {
            string[] parts = path.Split('/');
            List<UIElement> scope = Tops();
            UIElement found = null;
            foreach (string part in parts)
            {
                found = null;
                foreach (UIElement top in scope) { found = FindUnder(top, part); if (found != null) break; }
                if (found == null) return null;
                scope = new List<UIElement> { found };
            }
            return found;
        }

        private static UIElement Get(string name)
        {
            UIElement e = Find(name);
            if (e == null) throw new ArgumentException("no element named " + name + " in the tree");
            return e;
        }

        // ---- showing ----
        public void Tree(string name)
        {
            List<string> lines = StandInHost.Run(() =>
            {
                List<string> l = new List<string>();
                if (name != null) { Walk(Get(name), 0, l); return l; }
                Application app = Application.Current;
                if (app == null || app.RootVisual == null) l.Add("(no root visual)");
                else Walk(app.RootVisual, 0, l);
                foreach (Popup p in StandInHost.OpenPopups)
                {
                    l.Add("[popup]");
                    Walk(p, 1, l);
                }
                return l;
            });
            foreach (string s in lines) _host.Print(s);
        }

        private static void Walk(UIElement e, int depth, List<string> into)
        {
            IList<UIElement> children = StandInHost.ChildrenOf(e);
            into.Add(new string(' ', depth * 2) + Line(e, children.Count == 0));
            Popup p = e as Popup;
            if (p != null && !p.IsOpen) return;
            if (children.Count == 0 || e.GetType().Name == "DataGrid")
            {
                // items a control shows without elements of the stand-in's tree, and a grid's items above its rows
                IEnumerable items = Prop(e, "ItemsSource") as IEnumerable;
                if (items != null && !(items is string))
                {
                    int i = 0;
                    foreach (object o in items) into.Add(new string(' ', (depth + 1) * 2) + "[" + (i++) + "] " + Describe(o));
                }
            }
            foreach (UIElement c in children) Walk(c, depth + 1, into);
        }

        /// <summary>"name Type Text="..." IsChecked=True ..." (name "-" when the element has none).</summary>
        internal static string Line(UIElement e, bool leaf)
        {
            StringBuilder b = new StringBuilder();
            FrameworkElement fe = e as FrameworkElement;
            b.Append(fe != null && !string.IsNullOrEmpty(fe.Name) ? fe.Name : "-");
            b.Append(' ').Append(e.GetType().Name);
            foreach (string p in new[] { "Title", "Header", "Text", "Content" })
            {
                object v = Prop(e, p);
                if (v == null || v is UIElement) continue;
                if (p == "Text" && v is string && ((string)v).Length == 0 && !(e is TextBox)) continue;
                b.Append(' ').Append(p).Append('=').Append(Describe(v));
            }
            object pw = Prop(e, "Password");
            if (pw is string) b.Append(" Password=").Append(new string('*', ((string)pw).Length));
            object chk = PropInfo(e, "IsChecked") != null ? Prop(e, "IsChecked") : null;
            if (PropInfo(e, "IsChecked") != null) b.Append(" IsChecked=").Append(chk == null ? "null" : chk.ToString());
            if (PropInfo(e, "SelectedIndex") != null)
            {
                b.Append(" SelectedIndex=").Append(Convert.ToString(Prop(e, "SelectedIndex"), CultureInfo.InvariantCulture));
                object si = Prop(e, "SelectedItem");
                if (si != null) b.Append(" SelectedItem=").Append(Describe(si));
            }
            IEnumerable items = Prop(e, "Items") as IEnumerable;
            if (items != null && PropInfo(e, "ItemsSource") != null) { int n = 0; foreach (object o in items) n++; b.Append(" Items=").Append(n); }
            object val = e is RangeBase ? Prop(e, "Value") : null;
            if (val != null) b.Append(" Value=").Append(Convert.ToString(val, CultureInfo.InvariantCulture));
            Border bd = e as Border;
            if (bd != null && bd.Background is System.Windows.Media.SolidColorBrush) b.Append(" Background=").Append(((System.Windows.Media.SolidColorBrush)bd.Background).Color);
            ScrollViewer sv = e as ScrollViewer;
            if (sv != null && sv.VerticalOffset != 0) b.Append(" VerticalOffset=").Append(sv.VerticalOffset.ToString(CultureInfo.InvariantCulture));
            Popup pop = e as Popup;
            if (pop != null) b.Append(" IsOpen=").Append(pop.IsOpen);
            if (e.Visibility == Visibility.Collapsed) b.Append(" Visibility=Collapsed");
            object en = Prop(e, "IsEnabled");
            if (en is bool && !(bool)en) b.Append(" IsEnabled=False");
            return b.ToString();
        }

        /// <summary>A value as a user reads it: "text" for strings, plain for numbers, {a=1, b=x} for data objects.</summary>
        internal static string Describe(object o)
        {
            if (o == null) return "null";
            string s = o as string;
            if (s != null) return Quote(s);
            if (o is bool || o is Enum) return o.ToString();
            if (o is IFormattable && o.GetType().IsPrimitive) return ((IFormattable)o).ToString(null, CultureInfo.InvariantCulture);
            if (o is decimal || o is DateTime || o is TimeSpan || o is Guid) return Convert.ToString(o, CultureInfo.InvariantCulture);
            UIElement u = o as UIElement;
            if (u != null)
            {
                foreach (string p in new[] { "Content", "Header", "Text" })
                {
                    object v = Prop(u, p);
                    if (v != null && !(v is UIElement)) return Describe(v);
                    if (v is UIElement) return Describe(v);
                }
                FrameworkElement fe = u as FrameworkElement;
                return u.GetType().Name + (fe != null && !string.IsNullOrEmpty(fe.Name) ? "(" + fe.Name + ")" : "");
            }
            MethodInfo ts = o.GetType().GetMethod("ToString", Type.EmptyTypes);
            if (ts != null && ts.DeclaringType != typeof(object) && ts.DeclaringType != typeof(ValueType)
                && !(o is IEnumerable)) return Quote(o.ToString());
            IEnumerable list = o as IEnumerable;
            if (list != null)
            {
                List<string> parts = new List<string>();
                foreach (object x in list) { if (parts.Count == 10) { parts.Add("..."); break; } parts.Add(Describe(x)); }
                return "[" + string.Join(", ", parts) + "]";
            }
            List<string> props = new List<string>();
            foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                object v;
                try { v = p.GetValue(o, null); } catch (Exception) { continue; }
                string d = v == null || v is string || v.GetType().IsPrimitive || v is Enum || v is decimal || v is DateTime ? Describe(v) : v.GetType().Name;
                props.Add(p.Name + "=" + d);
                if (props.Count == 10) break;
            }
            return props.Count == 0 ? o.GetType().Name : "{" + string.Join(", ", props) + "}";
        }

        private static string Quote(string s)
        {
            if (s == null) return "null";
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }

        internal static PropertyInfo PropInfo(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        internal static object Prop(object o, string name)
        {
            PropertyInfo p = PropInfo(o, name);
            if (p == null) return null;
            try { return p.GetValue(o, null); } catch (Exception) { return null; }
        }

        private static void SetProp(object o, string name, object value)
        {
            PropertyInfo p = PropInfo(o, name);
            if (p == null || !p.CanWrite) throw new ArgumentException(o.GetType().Name + " has no settable " + name);
            p.SetValue(o, value, null);
        }

        // ---- acting ----
        /// <summary>Why a user cannot act on an element: disabled (itself or a control above it), or null.</summary>
        private static string Blocked(UIElement e, string name)
        {
            for (DependencyObject d = e; d != null; d = System.Windows.Media.VisualTreeHelper.GetParent(d))
            {
                object en = Prop(d, "IsEnabled");
                if (en is bool && !(bool)en) return name + " is disabled" + (d == e ? "" : " (" + Describe(d) + " above it is disabled)");
            }
            return null;
        }

        private void Note(UIElement e, string name)
        {
            for (DependencyObject d = e; d != null; d = System.Windows.Media.VisualTreeHelper.GetParent(d))
            {
                UIElement u = d as UIElement;
                if (u != null && u.Visibility == Visibility.Collapsed) { _host.Print("note: " + name + " is collapsed (not shown)"); return; }
            }
        }

        public void Click(string name, int count)
        {
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                string blocked = Blocked(e, name);
                if (blocked != null) return blocked;
                Note(e, name);
                ButtonBase b = e as ButtonBase;
                // A single click on a button goes straight to the button's click, with no mouse
                // enter, press or release first. A user in the plug-in reaches the button through
                // those mouse events; here they are sent only for other counts.
                if (b != null && count == 1) { StandInHost.Click(b); return "clicked " + name; }
                if (b == null && e is Control) StandInHost.Focus(e); // a click into a box moves the focus there
                Point at = StandInHost.PositionOf(e);
                StandInHost.MouseEnter(e, at);
                // a double-click is two presses, ClickCount 1 then 2, each with its release, as a browser sends them
                for (int n = 1; n <= count; n++)
                {
                    StandInHost.MouseDown(e, at, n);
                    StandInHost.MouseUp(e, at);
                    if (b != null) StandInHost.Click(b);
                }
                return (count == 2 ? "double-clicked " : "clicked ") + name;
            });
            _host.Print(said);
        }

        public void TypeText(string name, string text)
        {
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                string blocked = Blocked(e, name);
                if (blocked != null) return blocked;
                Note(e, name);
                StandInHost.Focus(e);
                if (e is System.Windows.Controls.Primitives.RangeBase) SetProp(e, "Value", double.Parse(text, CultureInfo.InvariantCulture)); // a slider dragged to a value
                else if (e is PasswordBox || (PropInfo(e, "Password") != null && PropInfo(e, "Text") == null)) SetProp(e, "Password", text);
                else SetProp(e, "Text", text);
                return "typed into " + name;
            });
            _host.Print(said);
        }

        public void Select(string name, string what)
        {
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                string blocked = Blocked(e, name);
                if (blocked != null) return blocked;
                Note(e, name);
                if (PropInfo(e, "SelectedIndex") == null) return name + " (" + e.GetType().Name + ") has nothing to select";
                List<object> items = new List<object>();
                IEnumerable src = (Prop(e, "Items") as IEnumerable) ?? (Prop(e, "ItemsSource") as IEnumerable);
                if (src != null) foreach (object o in src) items.Add(o);
                int index;
                if (!int.TryParse(what, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                {
                    index = -1;
                    for (int i = 0; i < items.Count && index < 0; i++)
                    {
                        string d = Describe(items[i]);
                        if (string.Equals(d, Quote(what), StringComparison.OrdinalIgnoreCase) || string.Equals(d, what, StringComparison.OrdinalIgnoreCase)) index = i;
                    }
                    for (int i = 0; i < items.Count && index < 0; i++)
                        if (Describe(items[i]).IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0) index = i;
                    if (index < 0) return "no item " + Quote(what) + " in " + name;
                }
                if (index < -1 || index >= items.Count) return "no item " + index + " in " + name + " (" + items.Count + " items)";
                SetProp(e, "SelectedIndex", index);
                return "selected " + (index < 0 ? "nothing" : Describe(items[index])) + " in " + name;
            });
            _host.Print(said);
        }

        /// <summary>A key pressed and released while the element has the focus (KeyDown/KeyUp bubble from it).</summary>
        public void Press(string name, string key)
        {
            Key k;
            if (!Enum.TryParse(key, true, out k)) { _host.Print("no key " + key); return; }
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                string blocked = Blocked(e, name);
                if (blocked != null) return blocked;
                Note(e, name);
                StandInHost.Key(e, k, ModifierKeys.None);
                return "pressed " + k + " on " + name;
            });
            _host.Print(said);
        }

        public void Check(string name, bool value)
        {
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                string blocked = Blocked(e, name);
                if (blocked != null) return blocked;
                Note(e, name);
                ToggleButton t = e as ToggleButton;
                if (t == null) return name + " (" + e.GetType().Name + ") cannot be checked";
                if (t.IsChecked == value) return name + " is already " + (value ? "checked" : "unchecked");
                StandInHost.Click(t); // a user's click toggles and raises Click
                // If the click left a check box or toggle not as asked, its IsChecked is set
                // directly, which no user click in the plug-in can do. Radio buttons are left as
                // the click made them.
                if (t.IsChecked != value && !(t is RadioButton)) t.IsChecked = value;
                return t.IsChecked == value ? (value ? "checked " : "unchecked ") + name : name + " stays " + (t.IsChecked == true ? "checked" : "unchecked");
            });
            _host.Print(said);
        }

        private static readonly string[] CloseNames = { "_CloseButton", "CloseButton", "closeButton", "btnClose", "Close", "close", "CloseB", "closeB" };

        public void Close(string name)
        {
            string said = StandInHost.Run(() =>
            {
                UIElement e = Get(name);
                Popup p = e as Popup;
                if (p != null) { p.IsOpen = false; return "closed " + name; }
                MethodInfo close = e.GetType().GetMethod("Close", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                // A public parameterless Close method on the element is called directly, a step
                // that a user in the plug-in cannot take. A user could only close it by clicking
                // something it shows.
                if (close != null) { close.Invoke(e, null); return "closed " + name; }
                p = e is FrameworkElement ? ((FrameworkElement)e).Parent as Popup : null;
                if (p != null) { p.IsOpen = false; return "closed " + name + " (its popup)"; }
                foreach (string cn in CloseNames)
                {
                    ButtonBase b = FindUnder(e, cn) as ButtonBase;
                    if (b != null) { StandInHost.Click(b); return "closed " + name + " (clicked " + cn + ")"; }
                }
                return name + " (" + e.GetType().Name + ") has no way to close";
            });
            _host.Print(said);
        }
    }
}
