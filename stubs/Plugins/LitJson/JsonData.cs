// Stand-in for LitJSON's JsonData and JsonType: one JSON value (object, array, string, int, long, double, bool) with upstream LitJSON's rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonData : IEnumerable
    {
        JsonType _Type;
        OrderedDictionary<string, JsonData> _Object;
        List<JsonData> _Array;
        string _String;
        int _Int;
        long _Long;
        double _Double;
        bool _Bool;

        public JsonData() { }
        public JsonData(bool b) { _Type = JsonType.Boolean; _Bool = b; }
        public JsonData(double d) { _Type = JsonType.Double; _Double = d; }
        public JsonData(int i) { _Type = JsonType.Int; _Int = i; }
        public JsonData(long l) { _Type = JsonType.Long; _Long = l; }
        public JsonData(string s) { _Type = JsonType.String; _String = s; }

        public static implicit operator JsonData(bool b) => new JsonData(b);
        public static implicit operator JsonData(double d) => new JsonData(d);
        public static implicit operator JsonData(int i) => new JsonData(i);
        public static implicit operator JsonData(long l) => new JsonData(l);
        public static implicit operator JsonData(string s) => new JsonData(s);

        public static explicit operator int(JsonData d) => d._Type == JsonType.Int ? d._Int : throw new InvalidCastException("Instance of JsonData doesn't hold an int");

        public JsonData this[string prop_name]
        {
            get => EnsureObject()[prop_name];
            set => EnsureObject()[prop_name] = value;
        }

        public bool ContainsKey(string key) => EnsureObject().ContainsKey(key);

        public int Add(object value)
        {
            var list = EnsureArray();
            list.Add(Wrap(value));
            return list.Count - 1;
        }

        public int Count => _Type == JsonType.Object ? _Object.Count : _Type == JsonType.Array ? _Array.Count
            : throw new InvalidOperationException("The JsonData instance has to be initialized first");

        public IEnumerator GetEnumerator() => _Type == JsonType.Object ? _Object.GetEnumerator() : _Type == JsonType.Array ? _Array.GetEnumerator()
            : throw new InvalidOperationException("The JsonData instance has to be initialized first");

        public void SetJsonType(JsonType type)
        {
            if (_Type == type) return;
            _Object = type == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
            _Array = type == JsonType.Array ? new List<JsonData>() : null;
            _String = null; _Int = 0; _Long = 0; _Double = 0; _Bool = false;
            _Type = type;
        }

        // As upstream, an uninitialized value writes nothing at the top level; inside an object or array it writes null.
        public string ToJson()
        {
            if (_Type == JsonType.None) return "";
            var sb = new StringBuilder();
            Write(this, sb);
            return sb.ToString();
        }

        public override string ToString()
        {
            switch (_Type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.String: return _String;
                case JsonType.Int: return _Int.ToString();
                case JsonType.Long: return _Long.ToString();
                case JsonType.Double: return _Double.ToString();
                case JsonType.Boolean: return _Bool.ToString();
                default: return "Uninitialized JsonData";
            }
        }

        OrderedDictionary<string, JsonData> EnsureObject()
        {
            if (_Type == JsonType.None) SetJsonType(JsonType.Object);
            return _Type == JsonType.Object ? _Object : throw new InvalidOperationException("Instance of JsonData is not a dictionary");
        }

        List<JsonData> EnsureArray()
        {
            if (_Type == JsonType.None) SetJsonType(JsonType.Array);
            return _Type == JsonType.Array ? _Array : throw new InvalidOperationException("Instance of JsonData is not a list");
        }

        static JsonData Wrap(object o)
        {
            switch (o)
            {
                case null: return null;
                case JsonData d: return d;
                case bool b: return b;
                case double d: return d;
                case int i: return i;
                case long l: return l;
                case string s: return s;
                default: throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        static void Write(JsonData d, StringBuilder sb)
        {
            switch (d?._Type ?? JsonType.None)
            {
                case JsonType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (var kv in d._Object)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(kv.Key, sb);
                        sb.Append(':');
                        Write(kv.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d._Array.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(d._Array[i], sb);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String: if (d._String == null) sb.Append("null"); else WriteString(d._String, sb); break;
                case JsonType.Int: sb.Append(d._Int.ToString(CultureInfo.InvariantCulture)); break;
                case JsonType.Long: sb.Append(d._Long.ToString(CultureInfo.InvariantCulture)); break;
                case JsonType.Double:
                    var s = d._Double.ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(s);
                    if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0) sb.Append(".0");
                    break;
                case JsonType.Boolean: sb.Append(d._Bool ? "true" : "false"); break;
                default: sb.Append("null"); break;
            }
        }

        // Escapes as upstream LitJSON does: control characters and everything outside printable ASCII as \uXXXX.
        static void WriteString(string s, StringBuilder sb)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\n': sb.Append("\\n"); continue;
                    case '\r': sb.Append("\\r"); continue;
                    case '\t': sb.Append("\\t"); continue;
                    case '"': sb.Append("\\\""); continue;
                    case '\\': sb.Append("\\\\"); continue;
                    case '\f': sb.Append("\\f"); continue;
                    case '\b': sb.Append("\\b"); continue;
                }
                if (c >= 32 && c <= 126) sb.Append(c);
                else sb.Append("\\u").Append(((int)c).ToString("X4"));
            }
            sb.Append('"');
        }

        internal static JsonData From(System.Text.Json.JsonElement e)
        {
            switch (e.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Object:
                    var o = new JsonData();
                    o.SetJsonType(JsonType.Object);
                    foreach (var p in e.EnumerateObject()) o._Object[p.Name] = From(p.Value);
                    return o;
                case System.Text.Json.JsonValueKind.Array:
                    var a = new JsonData();
                    a.SetJsonType(JsonType.Array);
                    foreach (var x in e.EnumerateArray()) a._Array.Add(From(x));
                    return a;
                case System.Text.Json.JsonValueKind.String: return new JsonData(e.GetString());
                case System.Text.Json.JsonValueKind.True: return new JsonData(true);
                case System.Text.Json.JsonValueKind.False: return new JsonData(false);
                case System.Text.Json.JsonValueKind.Number:
                    var raw = e.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return new JsonData(i);
                        if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return new JsonData(l);
                    }
                    return new JsonData(double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture));
                default: return null;
            }
        }
    }
}
