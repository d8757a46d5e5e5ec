// Silverlight stand-in: ResourceDictionary, Style/Setter, templates and PresentationFrameworkCollection. Not
// Silverlight's code: a template keeps its XAML and builds a new tree from it on LoadContent.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Markup;

namespace System.Windows
{
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        private readonly Dictionary<object, object> _items = new Dictionary<object, object>();
        private readonly List<object> _order = new List<object>();
        private readonly PresentationFrameworkCollection<ResourceDictionary> _merged = new PresentationFrameworkCollection<ResourceDictionary>();

        public Uri Source { get; set; }
        public PresentationFrameworkCollection<ResourceDictionary> MergedDictionaries { get { return _merged; } }

        public object this[object key]
        {
            get
            {
                object v;
                if (_items.TryGetValue(key, out v)) return v;
                foreach (ResourceDictionary m in _merged) { v = m[key]; if (v != null) return v; }
                return null;
            }
            set { if (!_items.ContainsKey(key)) _order.Add(key); _items[key] = value; }
        }

        public void Add(object key, object value) { if (_items.ContainsKey(key)) throw new ArgumentException("Duplicate key " + key); _items.Add(key, value); _order.Add(key); }
        public void Add(string key, object value) { Add((object)key, value); }
        public bool Contains(object key) { return ContainsKey(key); }
        public bool ContainsKey(object key) { if (_items.ContainsKey(key)) return true; foreach (ResourceDictionary m in _merged) if (m.Contains(key)) return true; return false; }
        public bool Remove(object key) { _order.Remove(key); return _items.Remove(key); }
        void IDictionary.Remove(object key) { Remove(key); }
        public void Clear() { _items.Clear(); _order.Clear(); }
        public int Count { get { return _items.Count; } }
        public bool TryGetValue(object key, out object value) { value = this[key]; return value != null || _items.ContainsKey(key); }
        public ICollection<object> Keys { get { return new List<object>(_order); } }
        public ICollection<object> Values { get { return _order.ConvertAll(k => _items[k]); } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return _items; } }
        ICollection IDictionary.Keys { get { return _order.ToArray(); } }
        ICollection IDictionary.Values { get { return _order.ConvertAll(k => _items[k]).ToArray(); } }
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) { return _items.ContainsKey(item.Key); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int arrayIndex) { foreach (KeyValuePair<object, object> p in this) array[arrayIndex++] = p; }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) { return Remove(item.Key); }
        void ICollection.CopyTo(Array array, int index) { foreach (KeyValuePair<object, object> p in this) array.SetValue(new DictionaryEntry(p.Key, p.Value), index++); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { foreach (object k in _order.ToArray()) yield return new KeyValuePair<object, object>(k, _items[k]); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { Hashtable h = new Hashtable(); foreach (KeyValuePair<object, object> p in this) h[p.Key] = p.Value; return h.GetEnumerator(); }
    }

    public class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList
    {
        internal readonly List<T> Items = new List<T>();
        internal Action<T> OnAdded;
        internal Action<T> OnRemoved;

        public T this[int index]
        {
            get { return Items[index]; }
            set { T old = Items[index]; Removed(old); Items[index] = value; Added(value); }
        }
        public int Count { get { return Items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return Items; } }
        public void Add(T value) { Items.Add(value); Added(value); }
        public void Insert(int index, T value) { Items.Insert(index, value); Added(value); }
        public bool Remove(T value) { if (!Items.Remove(value)) return false; Removed(value); return true; }
        public void RemoveAt(int index) { T v = Items[index]; Items.RemoveAt(index); Removed(v); }
        public void Clear() { List<T> old = new List<T>(Items); Items.Clear(); foreach (T v in old) Removed(v); }
        public bool Contains(T value) { return Items.Contains(value); }
        public int IndexOf(T value) { return Items.IndexOf(value); }
        public void CopyTo(T[] array, int index) { Items.CopyTo(array, index); }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
        object IList.this[int index] { get { return Items[index]; } set { this[index] = (T)value; } }
        int IList.Add(object value) { Add((T)value); return Items.Count - 1; }
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        void IList.Remove(object value) { if (value is T) Remove((T)value); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)Items).CopyTo(array, index); }
        private void Added(T v) { if (OnAdded != null) OnAdded(v); }
        private void Removed(T v) { if (OnRemoved != null) OnRemoved(v); }
    }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
        /// <summary>The property name as the XAML gave it, resolved when the style is applied.</summary>
        internal string PropertyName;
    }

    public abstract class SetterBase : DependencyObject
    {
        /// <summary>
        /// This is always false here, even after Seal, unlike Silverlight.
        /// </summary>
        public bool IsSealed { get { return false; } }
    }

    public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase> { }

    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        private readonly SetterBaseCollection _setters = new SetterBaseCollection();
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get { return _setters; } }
        public bool IsSealed { get { return false; } }
        /// <summary>
        /// Seal does nothing in this stub, so TargetType and the setters can still be changed
        /// afterwards, unlike Silverlight, where a sealed style refuses such changes.
        /// </summary>
        public void Seal() { }

        internal void ApplyTo(FrameworkElement fe)
        {
            if (BasedOn != null) BasedOn.ApplyTo(fe);
            foreach (SetterBase sb in _setters)
            {
                Setter s = sb as Setter;
                if (s == null) continue;
                DependencyProperty dp = s.Property ?? (s.PropertyName == null ? null : DependencyProperty.Find(fe.GetType(), s.PropertyName));
                if (dp != null && fe.ReadLocalValue(dp) == DependencyProperty.UnsetValue)
                    fe.SetValueCore(dp, XamlConvert.Coerce(s.Value, dp.PropertyType));
            }
        }
    }

    public abstract class FrameworkTemplate : DependencyObject
    {
        /// <summary>The template's XAML, built anew by LoadContent.</summary>
        internal Xml.Linq.XElement Xaml;
        internal XamlLoader.Context LoaderContext;

        internal DependencyObject Build()
        {
            if (Xaml == null) return null;
            return XamlLoader.BuildTemplate(this);
        }
    }

    [ContentProperty("VisualTree")]
    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Build(); }
        public Type DataType { get; set; }
    }

    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }
}
