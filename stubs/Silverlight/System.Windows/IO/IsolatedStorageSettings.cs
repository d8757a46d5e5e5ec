// Silverlight stand-in: System.IO.IsolatedStorage.IsolatedStorageSettings. Not Silverlight's code: the settings are
// kept in an XML file in a folder (env SYRIREN_ISOSTORE, default <temp>/syriren-isostore) written by Save() and when the
// application closes, so they survive a restart. Values are written with DataContractSerializer, as Silverlight does.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Linq;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : IDictionary<string, object>, IDictionary
    {
        private static IsolatedStorageSettings _app, _site;
        private static readonly object _sync = new object();
        private readonly string _file;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>Entries read from the file whose type is not loaded yet; they are read on first use.</summary>
        private readonly Dictionary<string, XElement> _raw = new Dictionary<string, XElement>();

        private IsolatedStorageSettings(string file)
        {
            _file = file;
            Load();
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { lock (_sync) return _app ?? (_app = new IsolatedStorageSettings(Path.Combine(Folder, "ApplicationSettings.xml"))); }
        }

        public static IsolatedStorageSettings SiteSettings
        {
            get { lock (_sync) return _site ?? (_site = new IsolatedStorageSettings(Path.Combine(Folder, "SiteSettings.xml"))); }
        }

        /// <summary>The folder of the stand-in's isolated storage.</summary>
        internal static string Folder
        {
            get
            {
                string f = Environment.GetEnvironmentVariable("SYRIREN_ISOSTORE");
                if (string.IsNullOrEmpty(f)) f = Path.Combine(Path.GetTempPath(), "syriren-isostore");
                Directory.CreateDirectory(f);
                return f;
            }
        }

        /// <summary>Forgets the settings in memory, so the next use reads the files again (a restart).</summary>
        internal static void Reset() { lock (_sync) { _app = null; _site = null; } }

        /// <summary>Writes the settings in use, as Silverlight does when the application closes (page left or reloaded).</summary>
        internal static void SaveOnClose()
        {
            IsolatedStorageSettings app, site;
            lock (_sync) { app = _app; site = _site; }
            if (app != null) app.Save();
            if (site != null) site.Save();
        }

        public object this[string key]
        {
            get { object v; if (!TryGetValue(key, out v)) throw new KeyNotFoundException(key); return v; }
            set { if (key == null) throw new ArgumentNullException("key"); lock (_values) { _raw.Remove(key); _values[key] = value; } }
        }

        public void Add(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (_values) { if (Contains(key)) throw new ArgumentException("An entry with the same key already exists."); _values.Add(key, value); }
        }

        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key) || _raw.ContainsKey(key); }
        public bool ContainsKey(string key) { return Contains(key); }
        public bool Remove(string key) { lock (_values) return _values.Remove(key) | _raw.Remove(key); }
        public void Clear() { lock (_values) { _values.Clear(); _raw.Clear(); } }
        public int Count { get { lock (_values) return _values.Count + _raw.Count; } }
        public ICollection<string> Keys { get { lock (_values) { List<string> k = new List<string>(_values.Keys); k.AddRange(_raw.Keys); return k; } } }
        public ICollection<object> Values { get { List<object> v = new List<object>(); foreach (string k in Keys) v.Add(this[k]); return v; } }

        public bool TryGetValue<T>(string key, out T value)
        {
            object v;
            if (TryGetValue(key, out v) && v is T) { value = (T)v; return true; }
            value = default(T);
            return false;
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (_values)
            {
                if (_values.TryGetValue(key, out value)) return true;
                XElement raw;
                if (_raw.TryGetValue(key, out raw))
                {
                    object v;
                    if (TryRead(raw, out v)) { _raw.Remove(key); _values[key] = v; value = v; return true; }
                }
                value = null;
                return false;
            }
        }

        /// <summary>
        /// No storage quota is checked, unlike Silverlight, where a Save that would exceed the
        /// quota throws IsolatedStorageException. Here the whole set is written to a temporary
        /// file, which is then copied over the settings file and deleted.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("Settings");
            lock (_values)
            {
                foreach (KeyValuePair<string, object> p in _values)
                {
                    XElement e = new XElement("Entry", new XAttribute("Key", p.Key));
                    if (p.Value != null)
                    {
                        Type t = p.Value.GetType();
                        e.SetAttributeValue("Type", t.AssemblyQualifiedName);
                        DataContractSerializer dcs = new DataContractSerializer(t);
                        using (StringWriter sw = new StringWriter())
                        {
                            using (XmlWriter xw = XmlWriter.Create(sw)) dcs.WriteObject(xw, p.Value);
                            e.Add(XElement.Parse(sw.ToString()));
                        }
                    }
                    root.Add(e);
                }
                foreach (KeyValuePair<string, XElement> p in _raw) root.Add(new XElement(p.Value));
            }
            string tmp = _file + ".tmp";
            root.Save(tmp);
            File.Copy(tmp, _file, true);
            File.Delete(tmp);
        }

        private void Load()
        {
            if (!File.Exists(_file)) return;
            XElement root;
            try { root = XElement.Load(_file); }
            catch (Exception) { return; }
            foreach (XElement e in root.Elements("Entry"))
            {
                string key = (string)e.Attribute("Key");
                object v;
                if (e.Attribute("Type") == null) _values[key] = null;
                else if (TryRead(e, out v)) _values[key] = v;
                else _raw[key] = e;
            }
        }

        private static bool TryRead(XElement e, out object value)
        {
            value = null;
            Type t = FindType((string)e.Attribute("Type"));
            if (t == null) return false;
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(t);
                using (XmlReader r = e.Elements().First().CreateReader()) value = dcs.ReadObject(r);
                return true;
            }
            catch (Exception) { return false; }
        }

        private static Type FindType(string aqn)
        {
            if (aqn == null) return null;
            Type t = Type.GetType(aqn, an =>
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (a.GetName().Name == an.Name) return a;
                return null;
            }, null, false);
            return t;
        }

        // ---- interfaces ----
        public bool IsReadOnly { get { return false; } }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return _values; } }
        ICollection IDictionary.Keys { get { return new List<string>(Keys); } }
        ICollection IDictionary.Values { get { return new List<object>(Values); } }
        object IDictionary.this[object key] { get { object v; return TryGetValue((string)key, out v) ? v : null; } set { this[(string)key] = value; } }
        void IDictionary.Add(object key, object value) { Add((string)key, value); }
        bool IDictionary.Contains(object key) { return key is string && Contains((string)key); }
        void IDictionary.Remove(object key) { Remove((string)key); }
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) { return Contains(item.Key); }
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int i) { foreach (KeyValuePair<string, object> p in this) array[i++] = p; }
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) { return Remove(item.Key); }
        void ICollection.CopyTo(Array array, int i) { foreach (KeyValuePair<string, object> p in this) array.SetValue(p, i++); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { foreach (string k in Keys) yield return new KeyValuePair<string, object>(k, this[k]); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { Hashtable h = new Hashtable(); foreach (KeyValuePair<string, object> p in this) h[p.Key] = p.Value; return h.GetEnumerator(); }
    }
}
