// Stand-in for LitJson's JsonData: one JSON value (object, array, string, int, long, double or bool); JSON null is a null reference.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace LitJson
{
    public class JsonData : IJsonWrapper
    {
        private enum Kind { Object, Array, String, Int, Long, Double, Boolean }

        private Kind m_kind;
        private Dictionary<string, JsonData> m_object;
        private List<string> m_keys;
        private List<JsonData> m_array;
        private string m_string;
        private long m_long;
        private double m_double;
        private bool m_bool;

        /// <summary>
        /// The constructor is private, so values come only from the internal factories; LitJson's
        /// public constructors, implicit conversions from int, string and the like, and its untyped
        /// empty value are absent here.
        /// </summary>
        private JsonData(Kind kind)
        {
            m_kind = kind;
            if (kind == Kind.Object)
            {
                m_object = new Dictionary<string, JsonData>();
                m_keys = new List<string>();
            }
            else if (kind == Kind.Array)
            {
                m_array = new List<JsonData>();
            }
        }

        internal static JsonData NewObject() { return new JsonData(Kind.Object); }
        internal static JsonData NewArray() { return new JsonData(Kind.Array); }
        internal static JsonData FromString(string value) { JsonData d = new JsonData(Kind.String); d.m_string = value; return d; }
        internal static JsonData FromBool(bool value) { JsonData d = new JsonData(Kind.Boolean); d.m_bool = value; return d; }
        internal static JsonData FromDouble(double value) { JsonData d = new JsonData(Kind.Double); d.m_double = value; return d; }

        internal static JsonData FromLong(long value)
        {
            JsonData d = new JsonData(value >= int.MinValue && value <= int.MaxValue ? Kind.Int : Kind.Long);
            d.m_long = value;
            return d;
        }

        public bool IsObject { get { return m_kind == Kind.Object; } }
        public bool IsArray { get { return m_kind == Kind.Array; } }
        public bool IsString { get { return m_kind == Kind.String; } }
        public bool IsInt { get { return m_kind == Kind.Int; } }
        public bool IsLong { get { return m_kind == Kind.Long; } }
        /// <summary>
        /// LitJson also offers IsBoolean, which this stub lacks.
        /// </summary>
        public bool IsDouble { get { return m_kind == Kind.Double; } }

        public int Count
        {
            get
            {
                if (m_kind == Kind.Object) return m_keys.Count;
                if (m_kind == Kind.Array) return m_array.Count;
                throw new InvalidOperationException("JsonData holds " + Describe() + ", not an array or object");
            }
        }

        public ICollection<string> Keys
        {
            get { EnsureObject(); return m_keys.AsReadOnly(); }
        }

        public bool ContainsKey(string key)
        {
            EnsureObject();
            return m_object.ContainsKey(key);
        }

        public JsonData this[string prop_name]
        {
            get
            {
                EnsureObject();
                JsonData value;
                if (!m_object.TryGetValue(prop_name, out value))
                    throw new KeyNotFoundException("JSON object has no key '" + prop_name + "'");
                return value;
            }
            set
            {
                EnsureObject();
                if (!m_object.ContainsKey(prop_name))
                    m_keys.Add(prop_name);
                m_object[prop_name] = value;
            }
        }

        public JsonData this[int index]
        {
            // LitJson also reads an object's values by position through this indexer; this stub
            // throws unless the value is an array.
            get { EnsureArray(); return m_array[index]; }
            set { EnsureArray(); m_array[index] = value; }
        }

        // Appends to an array; returns the new index.
        internal int Add(JsonData value)
        {
            EnsureArray();
            m_array.Add(value);
            return m_array.Count - 1;
        }

        public static explicit operator int(JsonData data)
        {
            Check(data, "an int");
            if (data.m_kind == Kind.Int || (data.m_kind == Kind.Long && data.m_long >= int.MinValue && data.m_long <= int.MaxValue))
                return (int)data.m_long;
            throw data.CastError("an int");
        }

        public static explicit operator long(JsonData data)
        {
            Check(data, "a long");
            if (data.m_kind == Kind.Int || data.m_kind == Kind.Long)
                return data.m_long;
            throw data.CastError("a long");
        }

        public static explicit operator double(JsonData data)
        {
            Check(data, "a double");
            if (data.m_kind == Kind.Double)
                return data.m_double;
            // LitJson's double cast throws on an int or long value; this stub widens them to
            // double instead.
            if (data.m_kind == Kind.Int || data.m_kind == Kind.Long)
                return data.m_long;
            throw data.CastError("a double");
        }

        public static explicit operator float(JsonData data)
        {
            return (float)(double)data;
        }

        public static explicit operator bool(JsonData data)
        {
            Check(data, "a bool");
            if (data.m_kind == Kind.Boolean)
                return data.m_bool;
            throw data.CastError("a bool");
        }

        public static explicit operator string(JsonData data)
        {
            // A null reference gives null here, where LitJson's cast reads the null reference and
            // throws.
            if (data == null)
                return null;
            if (data.m_kind == Kind.String)
                return data.m_string;
            throw data.CastError("a string");
        }

        public string ToJson()
        {
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                Write(writer, this);
            }
            return sw.ToString();
        }

        public override string ToString()
        {
            switch (m_kind)
            {
                case Kind.String: return m_string;
                case Kind.Int:
                case Kind.Long: return m_long.ToString(CultureInfo.InvariantCulture);
                case Kind.Double: return m_double.ToString(CultureInfo.InvariantCulture);
                case Kind.Boolean: return m_bool.ToString();
                // Objects and arrays give their JSON text here, where LitJson's ToString gives the
                // fixed words JsonData object or JsonData array.
                default: return ToJson();
            }
        }

        internal static void Write(JsonWriter writer, JsonData data)
        {
            if (data == null)
            {
                writer.WriteNull();
                return;
            }
            switch (data.m_kind)
            {
                case Kind.Object:
                    writer.WriteStartObject();
                    foreach (string key in data.m_keys)
                    {
                        writer.WritePropertyName(key);
                        Write(writer, data.m_object[key]);
                    }
                    writer.WriteEndObject();
                    break;
                case Kind.Array:
                    writer.WriteStartArray();
                    foreach (JsonData item in data.m_array)
                        Write(writer, item);
                    writer.WriteEndArray();
                    break;
                case Kind.String: writer.WriteValue(data.m_string); break;
                case Kind.Int:
                case Kind.Long: writer.WriteValue(data.m_long); break;
                case Kind.Double: writer.WriteValue(data.m_double); break;
                case Kind.Boolean: writer.WriteValue(data.m_bool); break;
            }
        }

        private void EnsureObject()
        {
            if (m_kind != Kind.Object)
                throw new InvalidOperationException("JsonData holds " + Describe() + ", not an object");
        }

        private void EnsureArray()
        {
            if (m_kind != Kind.Array)
                throw new InvalidOperationException("JsonData holds " + Describe() + ", not an array");
        }

        private static void Check(JsonData data, string wanted)
        {
            if (data == null)
                throw new InvalidCastException("JSON null is not " + wanted);
        }

        private InvalidCastException CastError(string wanted)
        {
            return new InvalidCastException("JsonData holds " + Describe() + ", not " + wanted);
        }

        private string Describe()
        {
            switch (m_kind)
            {
                case Kind.Object: return "an object";
                case Kind.Array: return "an array";
                case Kind.String: return "the string \"" + m_string + "\"";
                case Kind.Boolean: return "the bool " + m_bool;
                case Kind.Double: return "the double " + m_double.ToString(CultureInfo.InvariantCulture);
                default: return "the " + (m_kind == Kind.Int ? "int " : "long ") + m_long;
            }
        }
    }
}
