// Stand-in for Unity (UnityEngine core): Unity's field serialisation rules (used by Instantiate) and JsonUtility on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

// Serialised = instance fields that are public or [SerializeField], not readonly/[NonSerialized], of a serialisable type:
// primitives, enums, strings, Object references, [Serializable] non-generic classes/structs, arrays and List<T> of those.
internal static class Ser
{
    static readonly Dictionary<Type, FieldInfo[]> fields = new();

    internal static FieldInfo[] Fields(Type t)
    {
        if (fields.TryGetValue(t, out var r)) return r;
        var list = new List<FieldInfo>();
        for (var k = t; k != null && k != typeof(Component) && k != typeof(Object) && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
            foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    list.Add(f);
        return fields[t] = list.ToArray();
    }

    internal static bool Serializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        // Nested collections such as int[][] or List<List<T>> pass this check, unlike Unity, which
        // does not serialise an array or list whose elements are themselves arrays or lists.
        if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
        if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
        return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }

    internal static object New(Type t)
    {
        if (t.IsValueType) return Activator.CreateInstance(t);
        var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
    }

    // Copies the serialised fields; Object references found in map are re-pointed, plain classes deep-copied.
    internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
    {
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
    }

    static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
    {
        if (v == null) return null;
        if (v is Object o) return map != null && map.TryGetValue(o, out var c) ? c : o;
        if (t.IsPrimitive || t.IsEnum || v is string) return v;
        if (depth > 10) return null;
        if (v is Array a)
        {
            var et = t.GetElementType();
            var r = Array.CreateInstance(et, a.Length);
            for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
            return r;
        }
        if (v is IList l)
        {
            var et = t.GetGenericArguments()[0];
            var r = (IList)Activator.CreateInstance(t);
            foreach (var e in l) r.Add(Copy(e, et, map, depth + 1));
            return r;
        }
        var copy = New(t);
        CopyFields(v, copy, map, depth + 1);
        return copy;
    }
}

// Unity's rules: fields only (public or [SerializeField]), nested [Serializable] types, arrays and List<T>;
// Object references are written as {"instanceID":n} and not read back.
public static class JsonUtility
{
    public static string ToJson(object obj) => ToJson(obj, false);
    public static string ToJson(object obj, bool prettyPrint)
    {
        if (obj == null) return "";
        using var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
            WriteObject(w, obj, 0);
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
    public static object FromJson(string json, Type type)
    {
        if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
        using var doc = JsonDocument.Parse(json);
        return Read(doc.RootElement, type, 0);
    }

    static void WriteObject(Utf8JsonWriter w, object o, int depth)
    {
        w.WriteStartObject();
        foreach (var f in Ser.Fields(o.GetType()))
        {
            w.WritePropertyName(f.Name);
            Write(w, f.GetValue(o), f.FieldType, depth + 1);
        }
        w.WriteEndObject();
    }

    static void Write(Utf8JsonWriter w, object v, Type t, int depth)
    {
        if (typeof(Object).IsAssignableFrom(t))
        {
            w.WriteStartObject();
            w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0);
            w.WriteEndObject();
        }
        else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
        else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
        else if (t == typeof(float)) w.WriteNumberValue((float)v);
        else if (t == typeof(double)) w.WriteNumberValue((double)v);
        else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
        else if (t.IsArray || t.IsGenericType)
        {
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            w.WriteStartArray();
            if (v != null) foreach (var e in (IList)v) Write(w, e, et, depth + 1);
            w.WriteEndArray();
        }
        else if (depth > 10) w.WriteNullValue();
        else WriteObject(w, v ?? Ser.New(t), depth);
    }

    static object Read(JsonElement e, Type t, int depth)
    {
        // A UnityEngine.Object type reads as null at every level, the top level included, so
        // FromJson<SomeMonoBehaviour> returns null here, whereas Unity's FromJson throws for
        // MonoBehaviour and ScriptableObject types and only FromJsonOverwrite fills them.
        if (typeof(Object).IsAssignableFrom(t)) return null;
        if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
        if (t == typeof(float)) return (float)e.GetDouble();
        if (t == typeof(double)) return e.GetDouble();
        if (t.IsEnum) return Enum.ToObject(t, e.TryGetInt64(out var n) ? n : (long)e.GetDouble());
        if (t.IsPrimitive) return e.TryGetInt64(out var i) ? Convert.ChangeType(i, t) : Convert.ChangeType(e.GetDouble(), t);
        if (t.IsArray || t.IsGenericType)
        {
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var items = new List<object>();
            if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) items.Add(Read(x, et, depth + 1));
            if (t.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            var a = Array.CreateInstance(et, items.Count);
            for (int k = 0; k < items.Count; k++) a.SetValue(items[k], k);
            return a;
        }
        var o = Ser.New(t);
        if (e.ValueKind == JsonValueKind.Object && depth <= 10)
            foreach (var f in Ser.Fields(t))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(o, Read(p, f.FieldType, depth + 1));
        return o;
    }
}
