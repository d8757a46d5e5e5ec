// Silverlight stand-in: System.Windows.Data (Binding, IValueConverter, BindingExpression). Not Silverlight's code:
// a binding reads a property path on Source (or ElementName, or the DataContext), through the converter, and follows
// INotifyPropertyChanged of the last object; TwoWay writes the target's value back.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }
    public enum UpdateSourceTrigger { Default = 0, Explicit = 3 }
    public enum RelativeSourceMode { TemplatedParent = 1, Self = 2 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }
        public RelativeSourceMode Mode { get; set; }
    }

    public abstract class BindingBase
    {
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        public string StringFormat { get; set; }
    }

    public class Binding : BindingBase
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        /// <summary>
        /// BindingExpression never reads these validation flags, so no validation errors are
        /// raised. In Silverlight, ValidatesOnExceptions turns an exception from the source setter
        /// into a validation error; here such an exception passes out of UpdateSource to its
        /// caller.
        /// </summary>
        public bool NotifyOnValidationError { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        public bool ValidatesOnDataErrors { get; set; }
        public bool ValidatesOnNotifyDataErrors { get; set; }
    }

    public class BindingExpressionBase : Expression { }
    public class Expression { }

    public sealed class BindingExpression : BindingExpressionBase
    {
        [ThreadStatic] internal static bool Updating;
        private readonly FrameworkElement _target;
        private readonly DependencyProperty _dp;
        private INotifyPropertyChanged _listening;
        private object _leaf;
        private string _leafProperty;

        private BindingExpression(FrameworkElement target, DependencyProperty dp, Binding binding)
        {
            _target = target; _dp = dp; ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }
        public object DataItem { get { return SourceObject(); } }

        internal static BindingExpression Attach(FrameworkElement target, DependencyProperty dp, Binding binding)
        {
            if (target.Bindings == null) target.Bindings = new System.Collections.Generic.Dictionary<DependencyProperty, BindingExpression>();
            BindingExpression be = new BindingExpression(target, dp, binding);
            target.Bindings[dp] = be;
            be.Refresh();
            return be;
        }

        private object SourceObject()
        {
            Binding b = ParentBinding;
            if (b.Source != null) return b.Source;
            if (!string.IsNullOrEmpty(b.ElementName)) return _target.FindName(b.ElementName);
            // Only Self is resolved; a TemplatedParent source falls through to the DataContext
            // below, unlike Silverlight, which binds to the control whose template holds the
            // target.
            if (b.RelativeSource != null && b.RelativeSource.Mode == RelativeSourceMode.Self) return _target;
            return _dp == FrameworkElement.DataContextProperty ? (VisualTreeHelper.GetParent(_target) is FrameworkElement ? ((FrameworkElement)VisualTreeHelper.GetParent(_target)).DataContext : null) : _target.DataContext;
        }

        internal void Refresh()
        {
            Unlisten();
            object v = SourceObject();
            string path = ParentBinding.Path == null ? "" : ParentBinding.Path.Path;
            bool ok = v != null || ParentBinding.Source != null;
            if (path.Length > 0 && path != ".")
            {
                // The path is split only on '.', and each part is looked up by name as a plain
                // public property. An indexer step such as Items[0] or an attached property in
                // parentheses is therefore not found, and the target gets the FallbackValue or the
                // property's default. Silverlight resolves both of these.
                string[] parts = path.Split('.');
                for (int i = 0; i < parts.Length && v != null; i++)
                {
                    if (i == parts.Length - 1) { _leaf = v; _leafProperty = parts[i]; Listen(v); }
                    PropertyInfo pi = v.GetType().GetProperty(parts[i]);
                    if (pi == null) { v = null; ok = false; break; }
                    v = pi.GetValue(v, null);
                }
            }
            else if (v != null) { _leaf = null; }
            if (!ok && v == null)
            {
                if (ParentBinding.FallbackValue != null) v = ParentBinding.FallbackValue;
                else { Set(_dp.DefaultValue); return; }
            }
            if (v == null && ParentBinding.TargetNullValue != null) v = ParentBinding.TargetNullValue;
            if (ParentBinding.Converter != null)
                v = ParentBinding.Converter.Convert(v, _dp.PropertyType, ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.CurrentUICulture);
            if (ParentBinding.StringFormat != null && v != null) v = string.Format(CultureInfo.CurrentCulture, ParentBinding.StringFormat.Contains("{") ? ParentBinding.StringFormat : "{0:" + ParentBinding.StringFormat + "}", v);
            Set(v);
            if (ParentBinding.Mode == BindingMode.OneTime) Unlisten();
        }

        private void Set(object v)
        {
            bool was = Updating;
            Updating = true;
            try { _target.SetValueCore(_dp, XamlConvert.Coerce(v, _dp.PropertyType)); }
            catch (Exception) { }
            finally { Updating = was; }
        }

        private void Listen(object o)
        {
            _listening = o as INotifyPropertyChanged;
            if (_listening != null) _listening.PropertyChanged += OnSourceChanged;
        }

        private void Unlisten()
        {
            if (_listening != null) _listening.PropertyChanged -= OnSourceChanged;
            _listening = null;
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _leafProperty)
            {
                if (_target.Dispatcher.CheckAccess()) Refresh(); else _target.Dispatcher.BeginInvoke(Refresh);
            }
        }

        public void UpdateSource()
        {
            if (ParentBinding.Mode != BindingMode.TwoWay || _leaf == null || _leafProperty == null) return;
            PropertyInfo pi = _leaf.GetType().GetProperty(_leafProperty);
            if (pi == null || !pi.CanWrite) return;
            object v = _target.GetValue(_dp);
            if (ParentBinding.Converter != null)
                v = ParentBinding.Converter.ConvertBack(v, pi.PropertyType, ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.CurrentUICulture);
            bool was = Updating;
            Updating = true;
            try { pi.SetValue(_leaf, XamlConvert.Coerce(v, pi.PropertyType), null); }
            finally { Updating = was; }
        }
    }

}
