// Silverlight stand-in: DependencyObject, DependencyProperty and property metadata. Not Silverlight's code:
// values are kept in a dictionary per object and read back; a change calls the property-changed callback.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; HasDefault = true; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        { DefaultValue = defaultValue; HasDefault = true; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
        internal bool HasDefault;
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        private static readonly List<DependencyProperty> _all = new List<DependencyProperty>();

        internal string Name;
        internal Type PropertyType;
        internal Type OwnerType;
        internal PropertyMetadata Metadata;
        internal bool IsAttached;
        internal bool Inherits;

        private DependencyProperty() { }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Make(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Make(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal static DependencyProperty Make(string name, Type propertyType, Type ownerType, PropertyMetadata md, bool attached)
        {
            DependencyProperty dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = md, IsAttached = attached };
            lock (_all) _all.Add(dp);
            return dp;
        }

        /// <summary>The property registered under this name by the type or one of its bases (used by the XAML loader).</summary>
        internal static DependencyProperty Find(Type owner, string name)
        {
            // a type's static fields (its registrations) may not have run yet: run them first
            for (Type t = owner; t != null; t = t.BaseType) Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            lock (_all)
            {
                for (Type t = owner; t != null; t = t.BaseType)
                    foreach (DependencyProperty dp in _all)
                        if (dp.OwnerType == t && dp.Name == name) return dp;
            }
            return null;
        }

        public PropertyMetadata GetMetadata(Type forType) { return Metadata; }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.HasDefault) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object oldValue, object newValue)
        { Property = p; OldValue = oldValue; NewValue = newValue; }
        public object NewValue { get; private set; }
        public object OldValue { get; private set; }
        public DependencyProperty Property { get; private set; }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, BindingExpression> Bindings;

        protected DependencyObject() { }

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public bool CheckAccess() { return Dispatcher.CheckAccess(); }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            lock (_values) if (_values.TryGetValue(dp, out v)) return v;
            object inherited = GetInheritedValue(dp);
            if (inherited != DependencyProperty.UnsetValue) return inherited;
            return dp.DefaultValue;
        }

        /// <summary>Inherited values (DataContext, and so on) are taken from the parent; see FrameworkElement.</summary>
        internal virtual object GetInheritedValue(DependencyProperty dp) { return DependencyProperty.UnsetValue; }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object v;
            lock (_values) return _values.TryGetValue(dp, out v) ? v : DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// There is no animation layer in this stub, so this is the same as GetValue, inherited and
        /// default values included; Silverlight returns the value the property would have if no
        /// animation were running.
        /// </summary>
        public object GetAnimationBaseValue(DependencyProperty dp) { return GetValue(dp); }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (Bindings != null && Bindings.ContainsKey(dp) && !BindingExpression.Updating)
            {
                BindingExpression be = Bindings[dp];
                if (be.ParentBinding.Mode != BindingMode.TwoWay) Bindings.Remove(dp);
            }
            SetValueCore(dp, value);
            if (Bindings != null && Bindings.ContainsKey(dp) && !BindingExpression.Updating) Bindings[dp].UpdateSource();
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            if (value == DependencyProperty.UnsetValue) { ClearValue(dp); return; }
            value = Markup.XamlConvert.Coerce(value, dp.PropertyType);
            object old = GetValue(dp);
            lock (_values) _values[dp] = value;
            if (!Equals(old, value)) Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            object old = GetValue(dp);
            bool had;
            lock (_values) had = _values.Remove(dp);
            if (Bindings != null) Bindings.Remove(dp);
            object now = GetValue(dp);
            if (had && !Equals(old, now)) Changed(dp, old, now);
        }

        private void Changed(DependencyProperty dp, object old, object value)
        {
            DependencyPropertyChangedEventArgs e = new DependencyPropertyChangedEventArgs(dp, old, value);
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null) dp.Metadata.PropertyChangedCallback(this, e);
            OnPropertyChangedInternal(e);
        }

        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e) { }
    }
}
