// Silverlight stand-in: System.Json (Silverlight's System.Json.dll): JsonValue, JsonObject, JsonArray, JsonPrimitive
// and JsonType. Not Silverlight's code: Parse hands the text to System.Text.Json and builds these values from its
// document; ToString writes the value back as JSON text with System.Text.Json's writer. A JSON null is a null
// JsonValue, as in Silverlight.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace System.Json
{
    public enum JsonType { String = 0, Number = 1, Object = 2, Array = 3, Boolean = 4 }

    public abstract class JsonValue : IEnumerable
    {
        public abstract JsonType JsonType { get; }

        public virtual int Count { get { throw new InvalidOperationException(); } }

        public virtual JsonValue this[int index]
        {
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        public virtual JsonValue this[string key]
        {
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        public virtual bool ContainsKey(string key) { throw new InvalidOperationException(); }

        IEnumerator IEnumerable.GetEnumerator() { throw new InvalidOperationException(); }

        /// <summary>Parses JSON text (System.Text.Json does the reading); a syntax error raises ArgumentException.</summary>
        public static JsonValue Parse(string jsonString)
        {
            if (jsonString == null) throw new ArgumentNullException("jsonString");
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(jsonString))
                    return From(doc.RootElement);
            }
            catch (JsonException e) { throw new ArgumentException("Invalid JSON: " + e.Message, "jsonString", e); }
        }

        public static JsonValue Load(TextReader textReader)
        {
            if (textReader == null) throw new ArgumentNullException("textReader");
            return Parse(textReader.ReadToEnd());
        }

        public static JsonValue Load(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            using (StreamReader r = new StreamReader(stream, Encoding.UTF8, true, 1024, true)) return Load(r);
        }

        public virtual void Save(TextWriter textWriter)
        {
            if (textWriter == null) throw new ArgumentNullException("textWriter");
            textWriter.Write(ToString());
        }

        public virtual void Save(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            byte[] b = Encoding.UTF8.GetBytes(ToString());
            stream.Write(b, 0, b.Length);
        }

        public override string ToString()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(w, this);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        internal static void Write(Utf8JsonWriter w, JsonValue v)
        {
            if (v == null) { w.WriteNullValue(); return; }
            v.WriteTo(w);
        }

        internal abstract void WriteTo(Utf8JsonWriter w);

        private static JsonValue From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    {
                        JsonObject o = new JsonObject();
                        foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = From(p.Value);
                        return o;
                    }
                case JsonValueKind.Array:
                    {
                        JsonArray a = new JsonArray();
                        foreach (JsonElement x in e.EnumerateArray()) a.Add(From(x));
                        return a;
                    }
                case JsonValueKind.String: return new JsonPrimitive(e.GetString());
                case JsonValueKind.True: return new JsonPrimitive(true);
                case JsonValueKind.False: return new JsonPrimitive(false);
                case JsonValueKind.Number:
                    {
                        int i; long l; decimal m;
                        if (e.TryGetInt32(out i)) return new JsonPrimitive(i);
                        if (e.TryGetInt64(out l)) return new JsonPrimitive(l);
                        if (e.TryGetDecimal(out m)) return new JsonPrimitive(m);
                        return new JsonPrimitive(e.GetDouble());
                    }
                default: return null; // JSON null
            }
        }

        // ---- conversions (as Silverlight: to a JsonValue implicitly, back explicitly through the primitive's value) ----
        public static implicit operator JsonValue(string value) { return value == null ? null : new JsonPrimitive(value); }
        /// <summary>
        /// Only string, bool, int, long, double and decimal convert to and from a JsonValue in this
        /// stub. Silverlight's JsonValue also has conversions for other types, such as byte, float,
        /// char, DateTime, Guid, TimeSpan and Uri.
        /// </summary>
        public static implicit operator JsonValue(bool value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(int value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(long value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(double value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(decimal value) { return new JsonPrimitive(value); }

        public static explicit operator string(JsonValue value)
        {
            if (value == null) return null;
            return Convert.ToString(Primitive(value).Value, NumberFormatInfo.InvariantInfo);
        }
        public static explicit operator bool(JsonValue value) { return Convert.ToBoolean(Primitive(value).Value, NumberFormatInfo.InvariantInfo); }
        public static explicit operator int(JsonValue value) { return Convert.ToInt32(Primitive(value).Value, NumberFormatInfo.InvariantInfo); }
        public static explicit operator long(JsonValue value) { return Convert.ToInt64(Primitive(value).Value, NumberFormatInfo.InvariantInfo); }
        public static explicit operator double(JsonValue value) { return Convert.ToDouble(Primitive(value).Value, NumberFormatInfo.InvariantInfo); }
        public static explicit operator decimal(JsonValue value) { return Convert.ToDecimal(Primitive(value).Value, NumberFormatInfo.InvariantInfo); }

        private static JsonPrimitive Primitive(JsonValue value)
        {
            if (value == null) throw new ArgumentNullException("value");
            JsonPrimitive p = value as JsonPrimitive;
            if (p == null) throw new InvalidCastException("A JSON " + value.JsonType + " is not a primitive value.");
            return p;
        }
    }

    public class JsonPrimitive : JsonValue
    {
        private readonly object _value;
        private readonly JsonType _type;

        /// <summary>
        /// This stub's primitive can hold only a string, bool, int, long, double or decimal.
        /// Silverlight's JsonPrimitive also has constructors for other types, such as byte, float,
        /// char, DateTime, Guid, TimeSpan and Uri.
        /// </summary>
        public JsonPrimitive(string value) { _value = value; _type = JsonType.String; }
        public JsonPrimitive(bool value) { _value = value; _type = JsonType.Boolean; }
        public JsonPrimitive(int value) { _value = value; _type = JsonType.Number; }
        public JsonPrimitive(long value) { _value = value; _type = JsonType.Number; }
        public JsonPrimitive(double value) { _value = value; _type = JsonType.Number; }
        public JsonPrimitive(decimal value) { _value = value; _type = JsonType.Number; }

        internal object Value { get { return _value; } }

        public override JsonType JsonType { get { return _type; } }

        internal override void WriteTo(Utf8JsonWriter w)
        {
            if (_value == null) { w.WriteNullValue(); return; }
            if (_value is string) w.WriteStringValue((string)_value);
            else if (_value is bool) w.WriteBooleanValue((bool)_value);
            else if (_value is int) w.WriteNumberValue((int)_value);
            else if (_value is long) w.WriteNumberValue((long)_value);
            else if (_value is decimal) w.WriteNumberValue((decimal)_value);
            else w.WriteNumberValue((double)_value);
        }
    }

    public class JsonArray : JsonValue, IList<JsonValue>
    {
        private readonly List<JsonValue> _list = new List<JsonValue>();

        public JsonArray(params JsonValue[] items) { if (items != null) _list.AddRange(items); }
        public JsonArray(IEnumerable<JsonValue> items) { if (items == null) throw new ArgumentNullException("items"); _list.AddRange(items); }

        public override JsonType JsonType { get { return JsonType.Array; } }
        public override int Count { get { return _list.Count; } }
        public bool IsReadOnly { get { return false; } }

        public sealed override JsonValue this[int index] { get { return _list[index]; } set { _list[index] = value; } }

        public void Add(JsonValue item) { _list.Add(item); }
        public void AddRange(IEnumerable<JsonValue> items) { if (items == null) throw new ArgumentNullException("items"); _list.AddRange(items); }
        public void AddRange(params JsonValue[] items) { if (items != null) _list.AddRange(items); }
        public void Clear() { _list.Clear(); }
        public bool Contains(JsonValue item) { return _list.Contains(item); }
        public void CopyTo(JsonValue[] array, int arrayIndex) { _list.CopyTo(array, arrayIndex); }
        public int IndexOf(JsonValue item) { return _list.IndexOf(item); }
        public void Insert(int index, JsonValue item) { _list.Insert(index, item); }
        public bool Remove(JsonValue item) { return _list.Remove(item); }
        public void RemoveAt(int index) { _list.RemoveAt(index); }

        IEnumerator<JsonValue> IEnumerable<JsonValue>.GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }

        internal override void WriteTo(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (JsonValue v in _list) Write(w, v);
            w.WriteEndArray();
        }
    }

    public class JsonObject : JsonValue, IDictionary<string, JsonValue>
    {
        // insertion order is kept, so ToString writes the members in the order they were added or read
        private readonly List<string> _order = new List<string>();
        private readonly Dictionary<string, JsonValue> _map = new Dictionary<string, JsonValue>(StringComparer.Ordinal);

        public JsonObject(params KeyValuePair<string, JsonValue>[] items) { if (items != null) AddRange(items); }
        public JsonObject(IEnumerable<KeyValuePair<string, JsonValue>> items) { if (items == null) throw new ArgumentNullException("items"); AddRange(items); }

        public override JsonType JsonType { get { return JsonType.Object; } }
        public override int Count { get { return _map.Count; } }
        public bool IsReadOnly { get { return false; } }

        public sealed override JsonValue this[string key]
        {
            get { return _map[key]; }
            set { if (!_map.ContainsKey(key)) _order.Add(key); _map[key] = value; }
        }

        public ICollection<string> Keys { get { return new List<string>(_order); } }
        public ICollection<JsonValue> Values { get { List<JsonValue> l = new List<JsonValue>(); foreach (string k in _order) l.Add(_map[k]); return l; } }

        public void Add(string key, JsonValue value)
        {
            if (key == null) throw new ArgumentNullException("key");
            _map.Add(key, value);
            _order.Add(key);
        }

        public void Add(KeyValuePair<string, JsonValue> pair) { Add(pair.Key, pair.Value); }
        public void AddRange(IEnumerable<KeyValuePair<string, JsonValue>> items) { foreach (KeyValuePair<string, JsonValue> p in items) Add(p); }
        public void AddRange(params KeyValuePair<string, JsonValue>[] items) { if (items != null) foreach (KeyValuePair<string, JsonValue> p in items) Add(p); }
        public void Clear() { _map.Clear(); _order.Clear(); }
        public override bool ContainsKey(string key) { return _map.ContainsKey(key); }
        public bool Remove(string key) { _order.Remove(key); return _map.Remove(key); }
        public bool TryGetValue(string key, out JsonValue value) { return _map.TryGetValue(key, out value); }

        public void CopyTo(KeyValuePair<string, JsonValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<string, JsonValue> p in Pairs()) array[arrayIndex++] = p;
        }

        bool ICollection<KeyValuePair<string, JsonValue>>.Contains(KeyValuePair<string, JsonValue> item)
        {
            JsonValue v;
            return _map.TryGetValue(item.Key, out v) && Equals(v, item.Value);
        }

        bool ICollection<KeyValuePair<string, JsonValue>>.Remove(KeyValuePair<string, JsonValue> item)
        {
            return ((ICollection<KeyValuePair<string, JsonValue>>)this).Contains(item) && Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() { return Pairs().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private List<KeyValuePair<string, JsonValue>> Pairs()
        {
            List<KeyValuePair<string, JsonValue>> l = new List<KeyValuePair<string, JsonValue>>();
            foreach (string k in _order) l.Add(new KeyValuePair<string, JsonValue>(k, _map[k]));
            return l;
        }

        internal override void WriteTo(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (string k in _order)
            {
                w.WritePropertyName(k);
                Write(w, _map[k]);
            }
            w.WriteEndObject();
        }
    }
}
