// Stand-in for Easy Save 3 (global ES3): keys kept in one JSON file, persistentDataPath/SaveFile.es3; values in plain JSON (objects keyed by field name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES3
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    public static void Save<T>(string key, T value)
    {
        var root = ReadFile() ?? new JsonObject();
        // Each key holds the bare value, without the type entry and value wrapper that Easy Save
        // writes around it, so a file written by Easy Save has a different layout.
        root[key] = ES3Json.ToNode(value, new HashSet<object>(ReferenceEqualityComparer.Instance));
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    public static T Load<T>(string key)
    {
        var root = ReadFile();
        if (root == null) throw new FileNotFoundException("File \"" + FilePath + "\" could not be found.");
        if (!root.TryGetPropertyValue(key, out var node)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"SaveFile.es3\".");
        return Deserialize<T>(node);
    }

    public static T Load<T>(string key, T defaultValue)
    {
        var root = ReadFile();
        return root != null && root.TryGetPropertyValue(key, out var node) ? Deserialize<T>(node) : defaultValue;
    }

    public static bool KeyExists(string key) => ReadFile()?.ContainsKey(key) == true;

    public static T Deserialize<T>(byte[] bytes)
    {
        using (var doc = JsonDocument.Parse(bytes)) return (T)ES3Json.FromJson(doc.RootElement, typeof(T));
    }

    static T Deserialize<T>(JsonNode node)
    {
        using (var doc = JsonDocument.Parse(node?.ToJsonString() ?? "null")) return (T)ES3Json.FromJson(doc.RootElement, typeof(T));
    }

    static JsonObject ReadFile() => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : null;
}

// The plain JSON form: public (and [SerializeField]) fields by name, lists and arrays as arrays, string-keyed dictionaries as objects,
// enums as numbers, Vector3/Quaternion/Color through their fields ({x,y,z,w}); engine objects (GameObject ...) are not saved and read as null.
static class ES3Json
{
    static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) yield return f;
    }

    public static JsonNode ToNode(object v, HashSet<object> seen)
    {
        switch (v)
        {
            case null: return null;
            case UnityEngine.Object _: return null;
            case string s: return JsonValue.Create(s);
            case Enum e: return JsonValue.Create(Convert.ToInt64(e, CultureInfo.InvariantCulture));
        }
        var t = v.GetType();
        if (t.IsPrimitive || v is decimal) return JsonSerializer.SerializeToNode(v, t);
        if (!t.IsValueType && !seen.Add(v)) return null;
        if (v is IDictionary dict)
        {
            var o = new JsonObject();
            foreach (DictionaryEntry kv in dict) o[Convert.ToString(kv.Key, CultureInfo.InvariantCulture)] = ToNode(kv.Value, seen);
            return o;
        }
        if (v is IEnumerable list)
        {
            var a = new JsonArray();
            foreach (var x in list) a.Add(ToNode(x, seen));
            return a;
        }
        var obj = new JsonObject();
        foreach (var f in Fields(t)) obj[f.Name] = ToNode(f.GetValue(v), seen);
        return obj;
    }

    public static object FromJson(JsonElement e, Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (e.ValueKind == JsonValueKind.Null || typeof(UnityEngine.Object).IsAssignableFrom(t))
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        var inv = CultureInfo.InvariantCulture;
        if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
        if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
        if (t == typeof(float) || t == typeof(double))
            return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), inv) : e.GetDouble(), t, inv);
        if (t.IsPrimitive || t == typeof(decimal))
            return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? decimal.Parse(e.GetString(), inv) : e.GetDecimal(), t, inv);
        if (t.IsArray)
        {
            var items = new List<object>();
            foreach (var x in e.EnumerateArray()) items.Add(FromJson(x, t.GetElementType()));
            var arr = Array.CreateInstance(t.GetElementType(), items.Count);
            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
            return arr;
        }
        if (t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t))
        {
            var args = t.GetGenericArguments();
            var d = (IDictionary)Activator.CreateInstance(t);
            foreach (var p in e.EnumerateObject()) d[Convert.ChangeType(p.Name, args[0], inv)] = FromJson(p.Value, args[1]);
            return d;
        }
        if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
        {
            var l = (IList)Activator.CreateInstance(t);
            foreach (var x in e.EnumerateArray()) l.Add(FromJson(x, t.GetGenericArguments()[0]));
            return l;
        }
        var obj = Activator.CreateInstance(t, true);
        foreach (var f in Fields(t))
            if (e.TryGetProperty(f.Name, out var fv)) f.SetValue(obj, FromJson(fv, f.FieldType));
        return obj;
    }
}
