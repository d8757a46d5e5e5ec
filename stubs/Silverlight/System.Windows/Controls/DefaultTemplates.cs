// Silverlight stand-in: a templated control's default look. Not Silverlight's code: when a control whose DefaultStyleKey
// is a type of another assembly than the stand-in joins the live tree (or ApplyTemplate is called), the Style for that
// type in the assembly's themes/generic.xaml is applied (where the control has no value of its own), its Template is
// built as the control's only visual child, each TemplateBinding takes the control's value once, and OnApplyTemplate
// runs; GetTemplateChild finds the template's x:Name'd parts. Templates set any other way are not applied.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    internal static class DefaultTemplates
    {
        private static readonly Dictionary<Assembly, ResourceDictionary> Generic = new Dictionary<Assembly, ResourceDictionary>();

        internal static bool Apply(Control c)
        {
            if (c.TemplateRoot != null) return false;
            Type key = c.GetValue(Control.DefaultStyleKeyProperty) as Type;
            if (key == null || key.Assembly == typeof(Control).Assembly) return false;
            Style style = Find(key);
            if (style == null) return false;
            style.ApplyTo(c);
            ControlTemplate t = c.Template;
            if (t == null || t.Xaml == null) return false;
            var bindings = new List<KeyValuePair<DependencyProperty, KeyValuePair<DependencyObject, string>>>();
            FrameworkElement root = XamlLoader.BuildTemplate(t, bindings) as FrameworkElement;
            if (root == null) return false;
            c.OnTemplateApplying();
            foreach (var b in bindings)
            {
                DependencyProperty source = DependencyProperty.Find(c.GetType(), b.Value.Value);
                if (source != null) b.Value.Key.SetValue(b.Key, c.GetValue(source));
            }
            c.TemplateRoot = root;
            c.AttachChild(root);
            c.OnApplyTemplate();
            return true;
        }

        private static Style Find(Type key)
        {
            ResourceDictionary rd;
            lock (Generic)
            {
                if (!Generic.TryGetValue(key.Assembly, out rd))
                {
                    using (Stream s = key.Assembly.GetManifestResourceStream("themes/generic.xaml"))
                        if (s != null) rd = XamlLoader.LoadDictionary(new StreamReader(s).ReadToEnd(), key.Assembly);
                    Generic[key.Assembly] = rd;
                }
            }
            if (rd == null) return null;
            foreach (object v in rd.Values)
            {
                Style st = v as Style;
                if (st != null && st.TargetType == key) return st;
            }
            return null;
        }
    }
}
