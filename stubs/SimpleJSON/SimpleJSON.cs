// Stand-in for the SimpleJSON library: a small tree of JSON nodes (objects, arrays, strings, numbers,
// booleans) that reads and writes JSON text through System.Text.Json. A key that is missing, and a JSON
// null, read as a C# null; converting a node to a number or a bool throws when the node is missing or
// holds a value of another kind, so the settings loader falls back to the option's default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual bool IsArray => false;
        public JSONArray AsArray => this as JSONArray;

        internal abstract void WriteTo(Utf8JsonWriter writer);

        internal static void Write(Utf8JsonWriter writer, JSONNode node)
        {
            if (node is null) writer.WriteNullValue();
            else node.WriteTo(writer);
        }

        /// <summary>The node as compact JSON text. Characters outside ASCII are written as they are.</summary>
        public override string ToString()
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteTo(w);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator JSONNode(float n) => new JSONNumber(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        public static implicit operator JSONNode(bool b) => new JSONBool(b);

        public static implicit operator int(JSONNode n)
        {
            double d = NumberOf(n, "int");
            if (d != Math.Floor(d) || d < int.MinValue || d > int.MaxValue)
                throw new InvalidCastException("The JSON number " + n + " is not an int.");
            return (int)d;
        }
        public static implicit operator float(JSONNode n) => (float)NumberOf(n, "float");
        public static implicit operator bool(JSONNode n)
        {
            if (n is JSONBool b) return b.value;
            throw new InvalidCastException(Describe(n) + " is not a bool.");
        }

        static double NumberOf(JSONNode n, string type)
        {
            if (n is JSONNumber num) return num.value;
            throw new InvalidCastException(Describe(n) + " is not a number for " + type + ".");
        }

        static string Describe(JSONNode n) => n is null ? "A missing JSON value" : "The JSON value " + n;
    }

    public class JSONString : JSONNode
    {
        readonly string value;
        public JSONString(string aData) { value = aData ?? ""; }
        internal override void WriteTo(Utf8JsonWriter writer) => writer.WriteStringValue(value);
    }

    internal sealed class JSONNumber : JSONNode
    {
        internal readonly double value;
        internal JSONNumber(double value) { this.value = value; }
        internal override void WriteTo(Utf8JsonWriter writer) => writer.WriteNumberValue(value);
    }

    internal sealed class JSONBool : JSONNode
    {
        internal readonly bool value;
        internal JSONBool(bool value) { this.value = value; }
        internal override void WriteTo(Utf8JsonWriter writer) => writer.WriteBooleanValue(value);
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();
        public override bool IsArray => true;
        public int Count => items.Count;
        public JSONNode this[int aIndex] => items[aIndex];
        public void Add(JSONNode aItem) => items.Add(aItem);

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in items) Write(writer, item);
            writer.WriteEndArray();
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> entries = new List<KeyValuePair<string, JSONNode>>();

        /// <summary>The value under the key; null when the key is missing.</summary>
        public JSONNode this[string aKey]
        {
            get
            {
                int i = IndexOf(aKey);
                return i < 0 ? null : entries[i].Value;
            }
        }

        /// <summary>Adds the key at the end, or replaces its value where it is when it is already there.</summary>
        public void Add(string aKey, JSONNode aItem)
        {
            int i = IndexOf(aKey);
            if (i < 0) entries.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
            else entries[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
        }

        int IndexOf(string key) => entries.FindIndex(e => e.Key == key);

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var e in entries)
            {
                writer.WritePropertyName(e.Key);
                Write(writer, e.Value);
            }
            writer.WriteEndObject();
        }
    }

    public static class JSON
    {
        /// <summary>Reads JSON text into nodes. Empty or blank text, and the text "null", give null; text that
        /// is not JSON throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using var doc = JsonDocument.Parse(aJSON);
            return Read(doc.RootElement);
        }

        static JSONNode Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var p in e.EnumerateObject()) obj.Add(p.Name, Read(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (var item in e.EnumerateArray()) arr.Add(Read(item));
                    return arr;
                case JsonValueKind.String: return new JSONString(e.GetString());
                case JsonValueKind.Number: return new JSONNumber(e.GetDouble());
                case JsonValueKind.True: return new JSONBool(true);
                case JsonValueKind.False: return new JSONBool(false);
                default: return null;
            }
        }
    }
}
