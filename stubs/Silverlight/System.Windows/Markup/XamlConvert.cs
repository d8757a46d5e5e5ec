// Silverlight stand-in: value conversion for XAML attributes and property values (System.Windows.Markup). Not
// Silverlight's code: the plain conversions the project's XAML needs (numbers, enums, Thickness, GridLength, brushes,
// image URIs, durations, ...).
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException() { }
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
        public int LineNumber { get; internal set; }
        public int LinePosition { get; internal set; }
    }

    public sealed class XmlLanguage
    {
        private XmlLanguage(string tag) { IetfLanguageTag = tag; }
        public string IetfLanguageTag { get; private set; }
        public static XmlLanguage GetLanguage(string ietfLanguageTag) { return new XmlLanguage(ietfLanguageTag); }
    }

    /// <summary>
    /// Load takes no code-behind, yet event attributes in the XAML are wired to same-named methods
    /// on the root object it builds, and x:Class is passed over. Silverlight's XamlReader.Load
    /// rejects both in loose XAML.
    /// </summary>
    public static class XamlReader
    {
        /// <summary>Builds the objects of a XAML text (no code-behind; names go to the root's namescope).</summary>
        public static object Load(string xaml) { return XamlLoader.LoadLoose(xaml); }
    }

    internal static class XamlConvert
    {
        private static readonly char[] Sep = { ',', ' ' };

        internal static object Coerce(object value, Type t)
        {
            if (t == null || t == typeof(object)) return value;
            if (value == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            Type u = Nullable.GetUnderlyingType(t);
            if (u != null) return Coerce(value, u);
            string s = value as string;
            if (s != null) return FromString(s, t);
            if (value is Color && t.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush((Color)value);
            if (t == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (t.IsEnum && value is IConvertible) return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
            {
                try { return Convert.ChangeType(value, t, CultureInfo.InvariantCulture); } catch (Exception) { }
            }
            if (value is TimeSpan && t == typeof(Duration)) return new Duration((TimeSpan)value);
            return value;
        }

        internal static object FromString(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            Type u = Nullable.GetUnderlyingType(t);
            if (u != null) return string.IsNullOrEmpty(s) || s == "{x:Null}" ? null : FromString(s, u);
            string v = s.Trim();
            if (t.IsEnum) return Enum.Parse(t, v.Replace(" ", ""), true);
            if (t == typeof(double) || t == typeof(float))
            {
                double d;
                if (string.Equals(v, "Auto", StringComparison.OrdinalIgnoreCase) || string.Equals(v, "NaN", StringComparison.OrdinalIgnoreCase)) d = double.NaN;
                else if (string.Equals(v, "Infinity", StringComparison.OrdinalIgnoreCase)) d = double.PositiveInfinity;
                else d = double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
                return t == typeof(float) ? (object)(float)d : d;
            }
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t == typeof(Thickness))
            {
                double[] n = Numbers(v);
                if (n.Length == 1) return new Thickness(n[0]);
                if (n.Length == 2) return new Thickness(n[0], n[1], n[0], n[1]);
                return new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(CornerRadius))
            {
                double[] n = Numbers(v);
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(GridLength))
            {
                if (string.Equals(v, "Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                if (v.EndsWith("*")) { string k = v.TrimEnd('*'); return new GridLength(k.Length == 0 ? 1 : double.Parse(k, CultureInfo.InvariantCulture), GridUnitType.Star); }
                return new GridLength(double.Parse(v, CultureInfo.InvariantCulture));
            }
            if (t == typeof(Point)) { double[] n = Numbers(v); return new Point(n[0], n[1]); }
            if (t == typeof(Size)) { double[] n = Numbers(v); return new Size(n[0], n[1]); }
            if (t == typeof(Rect)) { double[] n = Numbers(v); return new Rect(n[0], n[1], n[2], n[3]); }
            if (t == typeof(Color)) return Colors.Parse(v);
            if (typeof(Brush).IsAssignableFrom(t) && t.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(Colors.Parse(v));
            if (t == typeof(Uri)) return new Uri(v, UriKind.RelativeOrAbsolute);
            if (typeof(ImageSource).IsAssignableFrom(t) && t.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(v, UriKind.RelativeOrAbsolute));
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(Duration))
            {
                if (v == "Automatic") return Duration.Automatic;
                if (v == "Forever") return Duration.Forever;
                return new Duration(TimeSpan.Parse(v, CultureInfo.InvariantCulture));
            }
            if (t == typeof(KeyTime)) return KeyTime.FromTimeSpan(TimeSpan.Parse(v, CultureInfo.InvariantCulture));
            if (t == typeof(RepeatBehavior))
            {
                if (v == "Forever") return RepeatBehavior.Forever;
                if (v.EndsWith("x")) return new RepeatBehavior(double.Parse(v.TrimEnd('x'), CultureInfo.InvariantCulture));
                return new RepeatBehavior(TimeSpan.Parse(v, CultureInfo.InvariantCulture));
            }
            if (t == typeof(PropertyPath)) return new PropertyPath(v);
            if (t == typeof(FontFamily)) return new FontFamily(v);
            if (t == typeof(FontWeight)) return Named(typeof(FontWeights), v);
            if (t == typeof(FontStyle)) return Named(typeof(FontStyles), v);
            if (t == typeof(FontStretch)) return Named(typeof(FontStretches), v);
            if (t == typeof(Cursor)) return Named(typeof(Cursors), v);
            if (t == typeof(TextDecorationCollection)) return v.Length == 0 || v == "None" ? null : TextDecorations.Underline;
            if (t == typeof(XmlLanguage)) return XmlLanguage.GetLanguage(v);
            if (t == typeof(Type)) return XamlLoader.FindTypeByName(v);
            // The path text is only stored in Data and not parsed into figures, unlike
            // Silverlight, whose geometry converter builds the figures from the path markup
            // string.
            if (typeof(Geometry).IsAssignableFrom(t)) return new PathGeometry { Data = v };
            if (t == typeof(PointCollection))
            {
                PointCollection pc = new PointCollection();
                double[] n = Numbers(v);
                for (int i = 0; i + 1 < n.Length; i += 2) pc.Add(new Point(n[i], n[i + 1]));
                return pc;
            }
            if (t == typeof(DoubleCollection)) { DoubleCollection dc = new DoubleCollection(); dc.AddRange(Numbers(v)); return dc; }
            if (typeof(Transform).IsAssignableFrom(t) && t.IsAssignableFrom(typeof(MatrixTransform)))
            {
                double[] n = Numbers(v);
                return new MatrixTransform { Matrix = n.Length == 6 ? new Matrix(n[0], n[1], n[2], n[3], n[4], n[5]) : Matrix.Identity };
            }
            MethodInfo parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { v });
            throw new XamlParseException("Cannot convert \"" + s + "\" to " + t.FullName + ".");
        }

        private static object Named(Type holder, string name)
        {
            PropertyInfo p = holder.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p == null) throw new XamlParseException("Unknown " + holder.Name + " value " + name);
            return p.GetValue(null, null);
        }

        private static double[] Numbers(string v)
        {
            string[] parts = v.Split(Sep, StringSplitOptions.RemoveEmptyEntries);
            List<double> l = new List<double>();
            foreach (string p in parts) l.Add(double.Parse(p, NumberStyles.Float, CultureInfo.InvariantCulture));
            return l.ToArray();
        }
    }
}
