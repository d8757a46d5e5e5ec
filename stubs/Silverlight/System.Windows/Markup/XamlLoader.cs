// Silverlight stand-in: the XAML loader behind Application.LoadComponent, XamlReader.Load and templates. Not
// Silverlight's code: it builds the element tree with the stand-in types: elements by type (the Silverlight XAML
// namespace, "clr-namespace:X;assembly=Y"), attributes by simple conversion, attached properties, events wired to the
// code-behind by name, property elements, content properties, Resources by x:Key or x:Name, {StaticResource},
// {Binding}, {x:Null}. x:Name'd objects are registered in the component's namescope.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal static class XamlLoader
    {
        internal const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] StandardNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Media.Effects",
            "System.Windows.Documents", "System.Windows.Input", "System.Windows.Data", "System.Windows.Markup"
        };
        private static readonly string[] SdkNamespaces = { "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Data" };
        private static readonly string[] IgnoredNamespaces =
        {
            "http://schemas.microsoft.com/expression/blend/2008", "http://schemas.openxmlformats.org/markup-compatibility/2006"
        };

        internal sealed class Context
        {
            internal object Component;            // the code-behind object (events are wired to it)
            internal FrameworkElement ScopeOwner; // where x:Name'd objects are registered
            internal Assembly LocalAssembly;      // "clr-namespace:X" without assembly
            internal readonly List<object> Stack = new List<object>();
            internal readonly List<Action> Deferred = new List<Action>();
            /// <summary>While a control's template is built: each TemplateBinding (target property, target, source property).</summary>
            internal List<KeyValuePair<DependencyProperty, KeyValuePair<DependencyObject, string>>> TemplateBindings;
        }

        /// <summary>Builds a control template, handing back its TemplateBindings.</summary>
        internal static DependencyObject BuildTemplate(FrameworkTemplate t, List<KeyValuePair<DependencyProperty, KeyValuePair<DependencyObject, string>>> templateBindings)
        {
            Context parent = t.LoaderContext;
            Context ctx = new Context { Component = parent == null ? null : parent.Component, LocalAssembly = parent == null ? typeof(XamlLoader).Assembly : parent.LocalAssembly, TemplateBindings = templateBindings };
            if (parent != null) ctx.Stack.AddRange(parent.Stack);
            object o = Create(ctx, t.Xaml);
            ctx.ScopeOwner = o as FrameworkElement;
            Build(ctx, t.Xaml, o);
            foreach (Action a in ctx.Deferred) a();
            return o as DependencyObject;
        }

        /// <summary>A resource dictionary (themes/generic.xaml) of an assembly.</summary>
        internal static ResourceDictionary LoadDictionary(string xaml, Assembly assembly)
        {
            XElement root = Parse(xaml, "themes/generic.xaml");
            Context ctx = new Context { LocalAssembly = assembly };
            object o = Create(ctx, root);
            Build(ctx, root, o);
            foreach (Action a in ctx.Deferred) a();
            return o as ResourceDictionary;
        }

        internal static void LoadInto(object component, string xaml, Uri uri)
        {
            XElement root = Parse(xaml, uri == null ? "XAML" : uri.OriginalString);
            Context ctx = new Context { Component = component, ScopeOwner = component as FrameworkElement, LocalAssembly = component.GetType().Assembly };
            Build(ctx, root, component);
            foreach (Action a in ctx.Deferred) a();
        }

        internal static object LoadLoose(string xaml)
        {
            XElement root = Parse(xaml, "XAML");
            Context ctx = new Context { LocalAssembly = Assembly.GetCallingAssembly() };
            object o = Create(ctx, root);
            ctx.Component = o;
            ctx.ScopeOwner = o as FrameworkElement;
            Build(ctx, root, o);
            foreach (Action a in ctx.Deferred) a();
            return o;
        }

        internal static DependencyObject BuildTemplate(FrameworkTemplate t)
        {
            return BuildTemplate(t, null);
        }

        private static XElement Parse(string xaml, string what)
        {
            try { return XElement.Parse(xaml, LoadOptions.SetLineInfo); }
            catch (XmlException e) { throw new XamlParseException(what + ": " + e.Message, e); }
        }

        private static XamlParseException Error(XObject at, string message, Exception inner = null)
        {
            IXmlLineInfo li = at as IXmlLineInfo;
            XamlParseException e = new XamlParseException(message + (li != null && li.HasLineInfo() ? " [Line: " + li.LineNumber + " Position: " + li.LinePosition + "]" : ""), inner);
            if (li != null) { e.LineNumber = li.LineNumber; e.LinePosition = li.LinePosition; }
            return e;
        }

        // ---- types ----
        private static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        internal static Type ResolveType(Context ctx, XNamespace ns, string name, XObject at)
        {
            string key = ns.NamespaceName + "|" + name + "|" + (ctx.LocalAssembly == null ? "" : ctx.LocalAssembly.FullName);
            lock (_typeCache) { Type c; if (_typeCache.TryGetValue(key, out c)) return c; }
            Type t = null;
            string nsName = ns.NamespaceName;
            // An element with no XML namespace is read as if it were in the presentation
            // namespace, whereas Silverlight requires the default presentation namespace to be
            // declared.
            if (nsName == PresentationNs || nsName.Length == 0)
                t = FindIn(StandardNamespaces, name, a => a.GetName().Name == "System.Windows" || a.GetName().Name.StartsWith("System.Windows.Controls"));
            else if (nsName.StartsWith(PresentationNs + "/"))
                t = FindIn(SdkNamespaces, name, a => a.GetName().Name.StartsWith("System.Windows.Controls") || a.GetName().Name.StartsWith("System.Windows"))
                    ?? FindIn(new[] { "Microsoft.Windows.Controls" }, name, a => true);
            else if (nsName.StartsWith("clr-namespace:"))
            {
                string spec = nsName.Substring("clr-namespace:".Length);
                string clrNs = spec, asmName = null;
                int semi = spec.IndexOf(';');
                if (semi >= 0)
                {
                    clrNs = spec.Substring(0, semi);
                    string rest = spec.Substring(semi + 1);
                    if (rest.StartsWith("assembly=")) asmName = rest.Substring("assembly=".Length);
                }
                Assembly asm = ctx.LocalAssembly;
                if (!string.IsNullOrEmpty(asmName))
                {
                    asm = AssemblyPart.FindLoaded(asmName);
                    if (asm == null)
                    {
                        try { asm = Assembly.Load(new AssemblyName(asmName)); }
                        catch (Exception e) { throw Error(at, "Cannot load assembly " + asmName + " for " + name, e); }
                    }
                }
                t = asm.GetType(clrNs + "." + name, false);
            }
            if (t == null) throw Error(at, "The type " + name + " (" + nsName + ") was not found.");
            lock (_typeCache) _typeCache[key] = t;
            return t;
        }

        private static Type FindIn(string[] namespaces, string name, Func<Assembly, bool> which)
        {
            List<Assembly> asms = new List<Assembly> { typeof(XamlLoader).Assembly };
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (!asms.Contains(a) && which(a)) asms.Add(a);
            foreach (Assembly a in asms)
                foreach (string n in namespaces)
                {
                    Type t = a.GetType(n + "." + name, false);
                    if (t != null && t.IsPublic) return t;
                }
            return null;
        }

        /// <summary>A type name as a Style's TargetType gives it ("Button", "local:Foo" is looked up by its simple name).</summary>
        internal static Type FindTypeByName(string name)
        {
            // The prefix is cut off without reading its xmlns mapping, so a name such as
            // "local:Foo" matches whatever public type of that simple name the standard namespaces
            // or any loaded assembly holds. Silverlight resolves the prefix through its xmlns
            // declaration.
            int colon = name.IndexOf(':');
            if (colon >= 0) name = name.Substring(colon + 1);
            Type t = FindIn(StandardNamespaces, name, a => a.GetName().Name.StartsWith("System.Windows"));
            if (t != null) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type x in ts) if (x.Name == name && typeof(DependencyObject).IsAssignableFrom(x)) return x;
            }
            return null;
        }

        private static object Create(Context ctx, XElement e)
        {
            Type t = ResolveType(ctx, e.Name.Namespace, e.Name.LocalName, e);
            try { return Activator.CreateInstance(t); }
            catch (Exception ex) { throw Error(e, "Cannot create " + t.FullName + ": " + (ex.InnerException ?? ex).Message, ex.InnerException ?? ex); }
        }

        // ---- building ----
        private static void Build(Context ctx, XElement e, object target)
        {
            ctx.Stack.Add(target);
            try
            {
                Storyboard sb = target as Storyboard;
                if (sb != null) sb.NameScopeOwner = ctx.ScopeOwner;
                FrameworkTemplate template = target as FrameworkTemplate;
                foreach (XAttribute a in e.Attributes()) ApplyAttribute(ctx, e, target, a);
                if (template != null)
                {
                    template.Xaml = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains("."));
                    // the template keeps the resources around it as they stand now (the loader's stack empties later)
                    template.LoaderContext = new Context { Component = ctx.Component, ScopeOwner = ctx.ScopeOwner, LocalAssembly = ctx.LocalAssembly };
                    template.LoaderContext.Stack.AddRange(ctx.Stack);
                    foreach (XElement pe in e.Elements().Where(c => c.Name.LocalName.Contains("."))) ApplyPropertyElement(ctx, pe, target);
                    return;
                }
                List<object> content = new List<object>();
                foreach (XNode n in e.Nodes())
                {
                    XElement c = n as XElement;
                    if (c != null)
                    {
                        if (IgnoredNamespaces.Contains(c.Name.NamespaceName)) continue;
                        if (c.Name.LocalName.Contains(".")) ApplyPropertyElement(ctx, c, target);
                        else content.Add(BuildChild(ctx, c));
                        continue;
                    }
                    XText tx = n as XText;
                    if (tx != null && !string.IsNullOrWhiteSpace(tx.Value)) content.Add(tx.Value.Trim());
                }
                if (content.Count > 0) SetContent(ctx, e, target, content);
            }
            finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
        }

        private static object BuildChild(Context ctx, XElement c)
        {
            if (c.Name.NamespaceName == XamlNs)
            {
                // x:String, x:Double, x:Int32, x:Boolean hold a value as text
                Type vt = c.Name.LocalName == "String" ? typeof(string) : c.Name.LocalName == "Double" ? typeof(double)
                    : c.Name.LocalName == "Int32" ? typeof(int) : c.Name.LocalName == "Boolean" ? typeof(bool) : null;
                if (vt == null) throw Error(c, "Unsupported x:" + c.Name.LocalName);
                object v = XamlConvert.FromString(c.Value, vt);
                RegisterKeyAndName(ctx, c, v);
                return v;
            }
            object o = Create(ctx, c);
            Build(ctx, c, o);
            return o;
        }

        private static void RegisterKeyAndName(Context ctx, XElement c, object v)
        {
            XAttribute n = c.Attribute(XName.Get("Name", XamlNs));
            if (n != null && ctx.ScopeOwner != null) ctx.ScopeOwner.RegisterNameInScope(n.Value, v);
        }

        private static string KeyOf(XElement c)
        {
            // Keys here are always strings, so an implicit style is keyed by its TargetType text
            // as written, prefix included, whereas Silverlight keys an implicit style by the Type
            // itself.
            XAttribute k = c.Attribute(XName.Get("Key", XamlNs)) ?? c.Attribute(XName.Get("Name", XamlNs)) ?? c.Attribute("Name");
            if (k != null) return k.Value;
            XAttribute tt = c.Attribute("TargetType");
            return tt == null ? null : tt.Value; // an implicit style is keyed by its target type's name
        }

        private static void ApplyAttribute(Context ctx, XElement e, object target, XAttribute a)
        {
            if (a.IsNamespaceDeclaration) return;
            string ns = a.Name.NamespaceName;
            string name = a.Name.LocalName;
            if (ns == XamlNs)
            {
                if (name == "Name") SetName(ctx, target, a.Value);
                return; // x:Class, x:Key (read by the parent), x:FieldModifier ...
            }
            // Attributes of the Blend and markup-compatibility namespaces, and of any namespace
            // starting with the expression schema address, are dropped whether or not mc:Ignorable
            // lists them. Silverlight skips such a namespace only when the document marks it
            // ignorable.
            if (IgnoredNamespaces.Contains(ns) || (ns.Length > 0 && ns.StartsWith("http://schemas.microsoft.com/expression"))) return;
            if (name == "Name" && target is FrameworkElement) { SetName(ctx, target, a.Value); return; }
            Setter setter = target as Setter;
            if (setter != null)
            {
                // Only the part after the last dot of "Owner.Property" is kept, so the owner type
                // is never resolved, unlike Silverlight, which finds the attached property through
                // its owner.
                if (name == "Property") { setter.PropertyName = a.Value.Contains(".") ? a.Value.Substring(a.Value.LastIndexOf('.') + 1) : a.Value; return; }
                if (name == "Value") { setter.Value = MarkupOrString(ctx, e, a.Value); return; }
            }
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                XNamespace ons = ns.Length == 0 ? e.GetDefaultNamespace() : a.Name.Namespace;
                Type owner = ResolveType(ctx, ons, name.Substring(0, dot), a);
                SetAttached(ctx, e, target, owner, name.Substring(dot + 1), a.Value, a);
                return;
            }
            SetMember(ctx, e, target, name, a.Value, a);
        }

        private static void SetName(Context ctx, object target, string name)
        {
            FrameworkElement fe = target as FrameworkElement;
            if (fe != null && fe != ctx.Component) fe.Name = name;
            else if (fe != null && string.IsNullOrEmpty(fe.Name)) fe.Name = name;
            Inline inl = target as Inline;
            if (inl != null) inl.Name = name;
            if (ctx.ScopeOwner != null) ctx.ScopeOwner.RegisterNameInScope(name, target);
        }

        private static object MarkupOrString(Context ctx, XElement e, string value)
        {
            if (value.StartsWith("{") && !value.StartsWith("{}")) return Markup(ctx, e, value, null, null);
            return value.StartsWith("{}") ? value.Substring(2) : value;
        }

        private static void SetMember(Context ctx, XElement e, object target, string name, string value, XObject at)
        {
            Type t = target.GetType();
            EventInfo ev = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (ev != null) { WireEvent(ctx, target, ev, value, at); return; }
            PropertyInfo pi = FindProperty(t, name);
            if (pi == null) throw Error(at, "The type " + t.Name + " has no property or event " + name + ".");
            DependencyProperty dp = target is DependencyObject ? DependencyProperty.Find(t, name) : null;
            if (value.StartsWith("{") && !value.StartsWith("{}"))
            {
                object m = Markup(ctx, e, value, target, dp);
                if (m == Deferred) return;
                SetProperty(target, pi, m, at);
                return;
            }
            if (value.StartsWith("{}")) value = value.Substring(2);
            object v;
            try { v = XamlConvert.FromString(value, pi.PropertyType); }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Error(at, "Cannot convert \"" + value + "\" for " + t.Name + "." + name + ": " + ex.Message, ex); }
            catch (XamlParseException ex) { throw Error(at, ex.Message, ex); }
            SetProperty(target, pi, v, at);
        }

        private static PropertyInfo FindProperty(Type t, string name)
        {
            for (Type x = t; x != null; x = x.BaseType)
            {
                PropertyInfo p = x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        private static void SetProperty(object target, PropertyInfo pi, object value, XObject at)
        {
            if (pi.CanWrite && pi.GetSetMethod() != null)
            {
                try { pi.SetValue(target, XamlConvert.Coerce(value, pi.PropertyType), null); }
                catch (TargetInvocationException ex) { throw Error(at, "Setting " + pi.Name + " failed: " + ex.InnerException.Message, ex.InnerException); }
                return;
            }
            // a read-only collection property: add the values
            IList list = pi.GetValue(target, null) as IList;
            if (list != null && value is IEnumerable && !(value is string)) { foreach (object o in (IEnumerable)value) list.Add(o); return; }
            throw Error(at, "The property " + pi.Name + " cannot be set.");
        }

        private static void SetAttached(Context ctx, XElement e, object target, Type owner, string prop, string value, XObject at)
        {
            DependencyObject d = target as DependencyObject;
            MethodInfo setter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
            FieldInfo fi = owner.GetField(prop + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            DependencyProperty dp = fi == null ? null : fi.GetValue(null) as DependencyProperty;
            if (dp == null && setter == null)
            {
                // "Type.Property" naming the target's own property (e.g. UserControl.Width on a UserControl)
                if (owner.IsInstanceOfType(target)) { SetMember(ctx, e, target, prop, value, at); return; }
                throw Error(at, "The attached property " + owner.Name + "." + prop + " was not found.");
            }
            object v;
            Type vt = setter != null ? setter.GetParameters()[1].ParameterType : dp.PropertyType;
            if (value.StartsWith("{") && !value.StartsWith("{}"))
            {
                v = Markup(ctx, e, value, target, dp);
                if (v == Deferred) return;
            }
            else v = XamlConvert.FromString(value, vt);
            if (setter != null && setter.GetParameters()[0].ParameterType.IsInstanceOfType(target))
                setter.Invoke(null, new[] { target, XamlConvert.Coerce(v, vt) });
            else if (d != null && dp != null) d.SetValue(dp, v);
            else throw Error(at, "Cannot set " + owner.Name + "." + prop + " on " + target.GetType().Name);
        }

        private static void WireEvent(Context ctx, object target, EventInfo ev, string handlerName, XObject at)
        {
            object owner = ctx.Component;
            if (owner == null) throw Error(at, "The event " + ev.Name + " needs a code-behind class.");
            MethodInfo m = null;
            for (Type t = owner.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == handlerName);
            if (m == null) throw Error(at, "The handler " + handlerName + " was not found on " + owner.GetType().FullName + ".");
            Delegate d;
            try { d = Delegate.CreateDelegate(ev.EventHandlerType, owner, m); }
            catch (ArgumentException ex) { throw Error(at, "The handler " + handlerName + " does not fit the event " + ev.Name + ".", ex); }
            ev.AddEventHandler(target, d);
        }

        // ---- property elements and content ----
        private static void ApplyPropertyElement(Context ctx, XElement pe, object target)
        {
            string full = pe.Name.LocalName;
            int dot = full.IndexOf('.');
            string prop = full.Substring(dot + 1);
            Type owner = ResolveType(ctx, pe.Name.Namespace, full.Substring(0, dot), pe);
            List<XElement> kids = pe.Elements().ToList();
            if (!owner.IsInstanceOfType(target) || FindProperty(target.GetType(), prop) == null)
            {
                // attached property given as an element, e.g. <ToolTipService.ToolTip>
                object val = kids.Count > 0 ? BuildChild(ctx, kids[0]) : pe.Value;
                MethodInfo setter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
                if (setter != null) { setter.Invoke(null, new[] { target, XamlConvert.Coerce(val, setter.GetParameters()[1].ParameterType) }); return; }
                FieldInfo fi = owner.GetField(prop + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (fi != null && target is DependencyObject) { ((DependencyObject)target).SetValue((DependencyProperty)fi.GetValue(null), val); return; }
                throw Error(pe, "The property " + full + " was not found.");
            }
            PropertyInfo pi = FindProperty(target.GetType(), prop);
            object current = pi.CanRead ? pi.GetValue(target, null) : null;
            bool isCollection = current != null && (current is IList || current is IDictionary) && !(current is string);
            if (isCollection && !(kids.Count == 1 && pi.PropertyType.IsInstanceOfType(PeekType(ctx, kids[0])) && pi.CanWrite && !(current is ResourceDictionary)))
            {
                foreach (XElement k in kids) AddToCollection(ctx, current, k, BuildChild(ctx, k));
                return;
            }
            if (kids.Count == 0) { SetMember(ctx, pe.Parent, target, prop, pe.Value, pe); return; }
            object v = BuildChild(ctx, kids[0]);
            if (current is ResourceDictionary && v is ResourceDictionary)
            {
                foreach (KeyValuePair<object, object> p in (ResourceDictionary)v) ((ResourceDictionary)current)[p.Key] = p.Value;
                foreach (ResourceDictionary m in ((ResourceDictionary)v).MergedDictionaries) ((ResourceDictionary)current).MergedDictionaries.Add(m);
                return;
            }
            SetProperty(target, pi, v, pe);
        }

        private static object PeekType(Context ctx, XElement e)
        {
            try { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ResolveType(ctx, e.Name.Namespace, e.Name.LocalName, e)); }
            catch (Exception) { return null; }
        }

        private static void AddToCollection(Context ctx, object collection, XElement from, object item)
        {
            IDictionary dict = collection as IDictionary;
            if (dict != null)
            {
                string key = KeyOf(from);
                if (key == null) throw Error(from, "A resource needs an x:Key or x:Name.");
                dict[key] = item;
                return;
            }
            ((IList)collection).Add(item);
        }

        private static void SetContent(Context ctx, XElement e, object target, List<object> content)
        {
            ResourceDictionary rd = target as ResourceDictionary;
            if (rd != null)
            {
                List<XElement> kids = e.Elements().Where(c => !c.Name.LocalName.Contains(".")).ToList();
                for (int i = 0; i < content.Count && i < kids.Count; i++) AddToCollection(ctx, rd, kids[i], content[i]);
                return;
            }
            ContentPropertyAttribute cpa = (ContentPropertyAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(ContentPropertyAttribute), true);
            if (cpa == null)
            {
                IList l = target as IList;
                if (l != null) { foreach (object o in content) l.Add(o); return; }
                throw Error(e, "The type " + target.GetType().Name + " takes no content.");
            }
            PropertyInfo pi = FindProperty(target.GetType(), cpa.Name);
            object current = pi.CanRead ? pi.GetValue(target, null) : null;
            if (current is InlineCollection)
            {
                foreach (object o in content) ((InlineCollection)current).Add(o is string ? new Run { Text = (string)o } : (Inline)o);
                return;
            }
            if (current is IList && !(current is string) && !(content.Count == 1 && pi.PropertyType.IsInstanceOfType(content[0]) && pi.CanWrite))
            {
                List<XElement> kids = e.Elements().Where(c => !c.Name.LocalName.Contains(".")).ToList();
                foreach (object o in content) ((IList)current).Add(o);
                return;
            }
            if (content.Count > 1) throw Error(e, "The property " + cpa.Name + " of " + target.GetType().Name + " is set more than once.");
            SetProperty(target, pi, content[0] is string ? XamlConvert.FromString((string)content[0], pi.PropertyType) : content[0], e);
        }

        // ---- markup extensions ----
        private static readonly object Deferred = new object();

        private static object Markup(Context ctx, XElement e, string text, object target, DependencyProperty dp)
        {
            string inner = text.Trim().TrimStart('{').TrimEnd('}').Trim();
            int sp = inner.IndexOf(' ');
            string kind = sp < 0 ? inner : inner.Substring(0, sp);
            string args = sp < 0 ? "" : inner.Substring(sp + 1).Trim();
            // The extension name is matched as literal text, so {x:Null} and {x:Static} work only
            // with the prefix x, unlike Silverlight, which maps the prefix through its xmlns
            // declaration.
            switch (kind)
            {
                case "x:Null": return null;
                case "StaticResource": return FindResource(ctx, args, e);
                case "TemplateBinding":
                    if (ctx.TemplateBindings != null && target is DependencyObject && dp != null)
                        ctx.TemplateBindings.Add(new KeyValuePair<DependencyProperty, KeyValuePair<DependencyObject, string>>(dp, new KeyValuePair<DependencyObject, string>((DependencyObject)target, args.Trim())));
                    return Deferred;
                case "Binding":
                    {
                        Binding b = ParseBinding(ctx, e, args);
                        FrameworkElement fe = target as FrameworkElement;
                        if (fe == null || dp == null) return b;
                        ctx.Deferred.Add(() => fe.SetBinding(dp, b));
                        return Deferred;
                    }
                // Silverlight's XAML has no x:Static. This stub reads "Type.Member" as a public
                // static property or field and returns its value.
                case "x:Static":
                    {
                        int dot = args.LastIndexOf('.');
                        Type t = FindTypeByName(args.Substring(0, dot));
                        MemberInfo m = t == null ? null : t.GetMember(args.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
                        if (m is PropertyInfo) return ((PropertyInfo)m).GetValue(null, null);
                        if (m is FieldInfo) return ((FieldInfo)m).GetValue(null);
                        throw Error(e, "Unknown static " + args);
                    }
            }
            throw Error(e, "Unsupported markup extension {" + kind + "}.");
        }

        private static Binding ParseBinding(Context ctx, XElement e, string args)
        {
            Binding b = new Binding();
            foreach (string part in SplitArgs(args))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) { b.Path = new PropertyPath(part.Trim()); continue; }
                string k = part.Substring(0, eq).Trim(), v = part.Substring(eq + 1).Trim();
                switch (k)
                {
                    case "Path": b.Path = new PropertyPath(v); break;
                    case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                    case "ElementName": b.ElementName = v; break;
                    case "Converter": b.Converter = (IValueConverter)(v.StartsWith("{") ? Markup(ctx, e, v, null, null) : null); break;
                    case "ConverterParameter": b.ConverterParameter = v.StartsWith("{") ? Markup(ctx, e, v, null, null) : v; break;
                    case "Source": b.Source = v.StartsWith("{") ? Markup(ctx, e, v, null, null) : v; break;
                    case "StringFormat": b.StringFormat = v.Trim('\''); break;
                    case "FallbackValue": b.FallbackValue = v; break;
                    case "TargetNullValue": b.TargetNullValue = v; break;
                    // Any mode text without "Self" gives TemplatedParent here, whereas Silverlight
                    // uses the mode that the RelativeSource markup names.
                    case "RelativeSource": b.RelativeSource = new RelativeSource(v.Contains("Self") ? RelativeSourceMode.Self : RelativeSourceMode.TemplatedParent); break;
                    case "UpdateSourceTrigger": b.UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), v); break;
                    default: break; // ValidatesOnExceptions, NotifyOnValidationError ...
                }
            }
            return b;
        }

        private static IEnumerable<string> SplitArgs(string args)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < args.Length; i++)
            {
                char c = args[i];
                // Braces and commas are counted even inside single quotes, so a quoted value
                // holding a comma, such as a StringFormat, is split in two. Silverlight keeps a
                // quoted value whole.
                if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == ',' && depth == 0) { yield return args.Substring(start, i - start); start = i + 1; }
            }
            if (start < args.Length) yield return args.Substring(start);
        }

        private static object FindResource(Context ctx, string key, XObject at)
        {
            key = key.Trim();
            for (int i = ctx.Stack.Count - 1; i >= 0; i--)
            {
                object o = ctx.Stack[i];
                ResourceDictionary rd = o as ResourceDictionary ?? (o is FrameworkElement ? ((FrameworkElement)o).Resources : null);
                if (rd != null && rd.Contains(key)) return rd[key];
            }
            for (DependencyObject d = ctx.ScopeOwner; d != null; d = Media.VisualTreeHelper.GetParent(d))
            {
                FrameworkElement fe = d as FrameworkElement;
                if (fe != null && fe.Resources.Contains(key)) return fe.Resources[key];
            }
            Application app = Application.Current;
            if (app != null && app.Resources.Contains(key)) return app.Resources[key];
            throw Error(at, "The resource " + key + " was not found.");
        }
    }
}
