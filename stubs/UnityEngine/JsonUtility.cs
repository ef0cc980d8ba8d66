// Stand-in for the Unity engine's JsonUtility, handed on to System.Text.Json: it writes and reads
// public and [SerializeField] fields of [Serializable] classes and structs, lists, arrays, enums
// (as numbers) and the engine's value types, as the engine's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            // Indented output uses this writer's two-space indent, so pretty-printed text is laid
            // out differently from Unity's, which indents by four spaces.
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = Activator.CreateInstance(type, true);
            // Malformed text throws System.Text.Json's JsonException here, where Unity throws an
            // ArgumentException reporting a JSON parse error.
            using var doc = JsonDocument.Parse(json);
            return ReadInto(doc.RootElement, obj);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using var doc = JsonDocument.Parse(json);
            ReadInto(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<FieldInfo> Fields(Type t) => EngineHost.SerializedFields(t).Where(f => Serializable(f.FieldType));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or list whose elements are themselves arrays or lists passes this check, so
            // the stub writes and reads nested collections, unlike Unity's serializer, which skips
            // such fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); return; }
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToDecimal(v)); return; }
            if (t.IsArray || t.IsGenericType)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, et, e);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        static object ReadInto(JsonElement e, object target)
        {
            // A top-level value that is not a JSON object, such as an array or a number, gives
            // back the target unchanged here, unlike Unity, which throws an ArgumentException
            // saying the JSON must represent an object type.
            if (e.ValueKind != JsonValueKind.Object) return target;
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var p) && TryRead(p, f.FieldType, f.GetValue(target), out var value))
                    f.SetValue(target, value);
            return target;
        }

        static bool TryRead(JsonElement e, Type t, object current, out object value)
        {
            value = null;
            try
            {
                if (typeof(Object).IsAssignableFrom(t))
                {
                    // an asset file names the assets it refers to; art that is not here is a blank placeholder
                    value = e.ValueKind == JsonValueKind.String ? Resources.Placeholder(t, e.GetString()) : current;
                    return true;
                }
                if (t == typeof(string)) { if (e.ValueKind != JsonValueKind.String) return false; value = e.GetString(); return true; }
                if (t == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) value = e.GetBoolean();
                    else if (e.ValueKind == JsonValueKind.Number) value = e.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (t.IsEnum) { if (e.ValueKind != JsonValueKind.Number) return false; value = Enum.ToObject(t, e.GetInt64()); return true; }
                if (t.IsPrimitive)
                {
                    if (e.ValueKind != JsonValueKind.Number) return false;
                    value = t == typeof(float) ? (object)(float)e.GetDouble() : t == typeof(double) ? e.GetDouble() : Convert.ChangeType(e.GetDecimal(), t);
                    return true;
                }
                if (t.IsArray || t.IsGenericType)
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    foreach (var item in e.EnumerateArray())
                        list.Add(TryRead(item, et, null, out var iv) ? iv : Default(et));
                    if (t.IsArray) { var arr = Array.CreateInstance(et, list.Count); list.CopyTo(arr, 0); value = arr; }
                    else value = list;
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object) return false;
                value = ReadInto(e, current ?? Activator.CreateInstance(t, true));
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null);
    }
}
