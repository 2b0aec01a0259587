// Stand-in for the Unity engine: serialized fields, Resources, TextAsset, JsonUtility, PlayerPrefs and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine;

/// <summary>Unity's serializer rules, shared by Instantiate, AddComponent and JsonUtility.</summary>
internal static class Ser
{
    const int MaxDepth = 10;
    static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

    static bool IsSystem(Type t) => t.Namespace != null && t.Namespace.StartsWith("System");
    static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
    internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    internal static FieldInfo[] Fields(Type t)
    {
        lock (s_Fields)
        {
            if (s_Fields.TryGetValue(t, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component)
                && b != typeof(Object) && b != typeof(ScriptableObject) && b != typeof(ValueType) && !IsSystem(b); b = b.BaseType)
            {
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (IsEngine(b) ? true : (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType)) list.Add(f);
                }
            }
            return s_Fields[t] = list.ToArray();
        }
    }

    internal static bool CanSerialize(Type t)
    {
        if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
        if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
        return IsElement(t);
    }

    static bool IsElement(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsClass(t);

    /// <summary>A [Serializable] class or struct of the game or the engine.</summary>
    internal static bool IsClass(Type t) =>
        (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface
            && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !IsSystem(t);

    internal static object New(Type t)
    {
        if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
        return Activator.CreateInstance(t, true);
    }

    /// <summary>Gives null serialized lists, arrays and [Serializable] class fields an empty value.</summary>
    internal static void FillNulls(object obj, int depth)
    {
        foreach (var f in Fields(obj.GetType()))
        {
            if (f.GetValue(obj) != null) continue;
            Type t = f.FieldType;
            if (t.IsArray && CanSerialize(t)) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
            else if (IsList(t) && CanSerialize(t)) f.SetValue(obj, Activator.CreateInstance(t));
            else if (IsClass(t) && depth < MaxDepth) f.SetValue(obj, NewFilled(t, depth + 1));
        }
    }

    static object NewFilled(Type t, int depth)
    {
        var o = New(t);
        if (o != null) FillNulls(o, depth);
        return o;
    }

    internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
    }

    static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
    {
        if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : v;
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && IsEngine(t)) || !CanSerialize(t)) return v;
        if (depth > MaxDepth) return null;
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            var a = v as Array;
            var r = Array.CreateInstance(e, a == null ? 0 : a.Length);
            for (int i = 0; i < r.Length; i++) r.SetValue(Copy(a.GetValue(i), e, map, depth + 1), i);
            return r;
        }
        if (IsList(t))
        {
            Type e = t.GetGenericArguments()[0];
            var r = (IList)Activator.CreateInstance(t);
            if (v != null) foreach (var x in (IList)v) r.Add(Copy(x, e, map, depth + 1));
            return r;
        }
        if (typeof(Object).IsAssignableFrom(t)) return v;
        if (v == null) return NewFilled(t, depth);
        var copy = New(t);
        if (copy == null) return v;
        CopyFields(v, copy, map, depth + 1);
        return copy;
    }
}

public class TextAsset : Object
{
    [SerializeField] string m_Text;

    public TextAsset(string text) { m_Text = text; }
    public override string ToString() => m_Text;
}

public static class Resources
{
    static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

    /// <summary>Registers the asset (e.g. a template GameObject) that Load returns for this path.</summary>
    public static void Register(string path, Object asset) => s_Assets[path] = asset;

    public static Object Load(string path)
    {
        if (s_Assets.TryGetValue(path, out var asset) && asset) return asset;
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
        string dir = Path.GetDirectoryName(file);
        if (!Directory.Exists(dir)) return null;
        // Any file under the Resources folder beside the program, named after the path with any
        // extension, becomes a TextAsset of its text and is cached for that path. Unity instead
        // loads each asset as the kind it was imported as, so an image or a prefab placed here
        // would come back as text.
        foreach (var f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
        {
            var text = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            s_Assets[path] = text;
            return text;
        }
        return null;
    }

    /// <summary>
    /// Nothing is unloaded, and the returned operation wraps no work. Unity's call frees assets
    /// that are no longer referenced.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null);
}

public static class JsonUtility
{
    public static string ToJson(object obj, bool prettyPrint = false)
    {
        if (obj == null) return "";
        var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            WriteObject(w, obj, 0);
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

    public static object FromJson(string json, Type type)
    {
        if (string.IsNullOrEmpty(json)) return null;
        if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
        object obj = Activator.CreateInstance(type, true);
        FromJsonOverwrite(json, obj);
        return obj;
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
        if (JsonNode.Parse(json) is JsonObject o) ReadObject(o, objectToOverwrite);
    }

    static void WriteObject(Utf8JsonWriter w, object obj, int depth)
    {
        w.WriteStartObject();
        foreach (var f in Ser.Fields(obj.GetType()))
        {
            w.WritePropertyName(f.Name);
            WriteValue(w, f.GetValue(obj), f.FieldType, depth);
        }
        w.WriteEndObject();
    }

    static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
    {
        if (typeof(Object).IsAssignableFrom(t))
        {
            w.WriteStartObject();
            w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
            w.WriteEndObject();
        }
        else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
        else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
        else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
        else if (t == typeof(float) || t == typeof(double))
        {
            double d = Convert.ToDouble(v);
            if (double.IsFinite(d)) { if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d); }
            else w.WriteNumberValue(0);
        }
        else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
        else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
        else if (t.IsArray || Ser.IsList(t))
        {
            Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            w.WriteStartArray();
            if (v != null) foreach (var x in (IList)v) WriteValue(w, x, e, depth + 1);
            w.WriteEndArray();
        }
        else if (depth < 10 && (v ?? (v = Ser.New(t))) != null) WriteObject(w, v, depth + 1);
        else { w.WriteStartObject(); w.WriteEndObject(); }
    }

    static void ReadObject(JsonObject o, object obj)
    {
        foreach (var f in Ser.Fields(obj.GetType()))
        {
            if (!o.TryGetPropertyValue(f.Name, out var node) || node == null) continue;
            try { f.SetValue(obj, ReadValue(node, f.FieldType, f.GetValue(obj))); }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException) { }
        }
    }

    static object ReadValue(JsonNode node, Type t, object existing)
    {
        if (typeof(Object).IsAssignableFrom(t)) return existing;
        if (t == typeof(string)) return node is JsonValue sv && sv.TryGetValue(out string s) ? s : node.ToJsonString();
        if (t == typeof(bool)) return node.GetValue<bool>();
        if (t.IsEnum)
        {
            if (node is JsonValue ev && ev.TryGetValue(out string name)) return Enum.Parse(t, name, true);
            return Enum.ToObject(t, (long)Number(node));
        }
        if (t.IsPrimitive) return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? Number(node) : Math.Round(Number(node)), t, CultureInfo.InvariantCulture);
        if (t.IsArray || Ser.IsList(t))
        {
            Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var items = new List<object>();
            if (node is JsonArray arr) foreach (var x in arr) items.Add(x == null ? null : ReadValue(x, e, null));
            if (t.IsArray)
            {
                var a = Array.CreateInstance(e, items.Count);
                for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            var l = (IList)Activator.CreateInstance(t);
            foreach (var x in items) l.Add(x);
            return l;
        }
        object target = existing ?? Ser.New(t);
        if (target != null && node is JsonObject obj) ReadObject(obj, target);
        return target;
    }

    static decimal Number(JsonNode node)
    {
        string s = node is JsonValue v && v.TryGetValue(out string str) ? str : node.ToJsonString();
        return decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}

public static class PlayerPrefs
{
    static JsonObject s_Data;
    static string s_File;

    static JsonObject Data
    {
        get
        {
            // Prefs live in PlayerPrefs.json under Engine.SaveFolder, where Unity uses the
            // registry or the platform's own store. The file is read again whenever the full path
            // of that folder changes.
            string file = Path.GetFullPath(Path.Combine(Engine.SaveFolder, "PlayerPrefs.json"));
            if (s_Data == null || file != s_File)
            {
                s_File = file;
                s_Data = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
                s_Data = s_Data ?? new JsonObject();
            }
            return s_Data;
        }
    }

    static JsonValue Get(string key, string kind)
    {
        return Data.TryGetPropertyValue(key, out var n) && n is JsonObject o && o.TryGetPropertyValue(kind, out var v) ? v as JsonValue : null;
    }

    static void Set(string key, string kind, JsonNode value)
    {
        Data[key] = new JsonObject { [kind] = value };
        // Each SetFloat or SetString writes the whole file at once. Unity keeps changes in memory
        // until Save or a normal quit.
        Save();
    }

    public static void SetFloat(string key, float value) => Set(key, "float", value);
    public static void SetString(string key, string value) => Set(key, "string", value ?? "");
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "float")?.GetValue<float>() ?? defaultValue;
    public static string GetString(string key, string defaultValue = "") => Get(key, "string")?.GetValue<string>() ?? defaultValue;
    public static bool HasKey(string key) => Data.ContainsKey(key);

    public static void Save()
    {
        var data = Data;
        Directory.CreateDirectory(Path.GetDirectoryName(s_File));
        File.WriteAllText(s_File, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }
}

public class WWW
{
    public byte[] bytes { get; private set; }
    public string error { get; private set; }
    /// <summary>
    /// The constructor reads the file synchronously, so the request is done at once. Unity's WWW
    /// downloads in the background and is done only later.
    /// </summary>
    public bool isDone => true;
    public string text => bytes == null ? "" : new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();

    public WWW(string url)
    {
        if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "Unsupported URL"; return; }
        string path = Uri.UnescapeDataString(url.Substring(7));
        try { bytes = File.ReadAllBytes(path); }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
    }
}
