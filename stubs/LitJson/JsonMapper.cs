// Stand-in for LitJson's JsonMapper: JSON text to JsonData or to a class, and objects to JSON text; parsing by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            if (json == null)
                throw new ArgumentNullException("json");
            if (json.Length > 0 && json[0] == '\uFEFF')
                json = json.Substring(1);
            // LitJson reads no text as an empty value
            if (json.Trim().Length == 0)
                return JsonData.NewObject();
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return FromToken(JToken.ReadFrom(reader));
            }
        }

        public static T ToObject<T>(string json)
        {
            return (T)ConvertTo(ToObject(json), typeof(T));
        }

        public static string ToJson(object obj)
        {
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                WriteValue(writer, obj, new HashSet<object>(ReferenceEqualityComparer.Instance), 0);
            }
            return sw.ToString();
        }

        private static JsonData FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    {
                        JsonData obj = JsonData.NewObject();
                        foreach (JProperty p in ((JObject)token).Properties())
                            obj[p.Name] = FromToken(p.Value);
                        return obj;
                    }
                case JTokenType.Array:
                    {
                        JsonData arr = JsonData.NewArray();
                        foreach (JToken item in (JArray)token)
                            arr.Add(FromToken(item));
                        return arr;
                    }
                case JTokenType.Integer:
                    {
                        object v = ((JValue)token).Value;
                        if (v is BigInteger)
                            return JsonData.FromDouble((double)(BigInteger)v);
                        return JsonData.FromLong(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                    }
                case JTokenType.Float:
                    return JsonData.FromDouble(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Boolean:
                    return JsonData.FromBool((bool)((JValue)token).Value);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return JsonData.FromString(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
            }
        }

        // JsonData onto a .NET type: primitives, enums, arrays, lists, string-keyed dictionaries, classes by public field/property name.
        private static object ConvertTo(JsonData data, Type type)
        {
            if (type == typeof(JsonData) || type == typeof(object))
                return data;
            Type nullable = Nullable.GetUnderlyingType(type);
            if (data == null)
                return type.IsValueType && nullable == null ? Activator.CreateInstance(type) : null;
            if (nullable != null)
                type = nullable;

            if (type == typeof(string)) return data.IsString ? (string)data : data.ToString();
            if (type.IsEnum)
                return data.IsString ? Enum.Parse(type, (string)data, true) : Enum.ToObject(type, (long)data);
            if (type == typeof(bool)) return (bool)data;
            if (type == typeof(double)) return (double)data;
            if (type == typeof(float)) return (float)data;
            if (type == typeof(decimal)) return (decimal)(double)data;
            if (type.IsPrimitive)
                return Convert.ChangeType(data.IsString ? (object)(string)data : (long)data, type, CultureInfo.InvariantCulture);

            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                Array arr = Array.CreateInstance(elem, data.Count);
                for (int i = 0; i < data.Count; i++)
                    arr.SetValue(ConvertTo(data[i], elem), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] args = type.GetGenericArguments();
                IDictionary dict = (IDictionary)Activator.CreateInstance(type);
                foreach (string key in data.Keys)
                {
                    object k = args[0] == typeof(string) ? key : Convert.ChangeType(key, args[0], CultureInfo.InvariantCulture);
                    dict[k] = ConvertTo(data[key], args[1]);
                }
                return dict;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < data.Count; i++)
                    list.Add(ConvertTo(data[i], elem));
                return list;
            }

            // Non-public parameterless constructors are accepted here; LitJson's mapper creates
            // instances only through a public one.
            object obj = Activator.CreateInstance(type, true);
            foreach (string key in data.Keys)
            {
                FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null && !field.IsInitOnly)
                {
                    field.SetValue(obj, ConvertTo(data[key], field.FieldType));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                    prop.SetValue(obj, ConvertTo(data[key], prop.PropertyType));
            }
            return obj;
        }

        private static void WriteValue(JsonWriter writer, object obj, HashSet<object> open, int depth)
        {
            // Past 32 levels this stub writes null, and a reference already being written also
            // becomes null below; LitJson has no such cut-off and throws a JsonException once its
            // nesting limit is passed.
            if (obj == null || depth > 32)
            {
                writer.WriteNull();
                return;
            }
            JsonData jd = obj as JsonData;
            if (jd != null)
            {
                JsonData.Write(writer, jd);
                return;
            }
            Type type = obj.GetType();
            if (obj is string || obj is char)
            {
                writer.WriteValue(obj.ToString());
                return;
            }
            if (obj is bool)
            {
                writer.WriteValue((bool)obj);
                return;
            }
            if (type.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
                return;
            }
            if (obj is float || obj is double || obj is decimal)
            {
                writer.WriteValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive)
            {
                if (obj is ulong)
                    writer.WriteValue((ulong)obj);
                else
                    writer.WriteValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
                return;
            }
            if (!type.IsValueType && !open.Add(obj))
            {
                writer.WriteNull();
                return;
            }

            IDictionary dict = obj as IDictionary;
            IEnumerable list = obj as IEnumerable;
            if (dict != null)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry e in dict)
                {
                    writer.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, e.Value, open, depth + 1);
                }
                writer.WriteEndObject();
            }
            else if (list != null)
            {
                writer.WriteStartArray();
                foreach (object item in list)
                    WriteValue(writer, item, open, depth + 1);
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // engine-side properties (transform, gameObject, normalized...) are not data of the game's classes
                    if (!prop.CanRead || prop.GetIndexParameters().Length > 0 || IsEngineMember(prop))
                        continue;
                    object value;
                    // A getter that throws drops that property here; LitJson lets the exception
                    // out.
                    try { value = prop.GetValue(obj); }
                    catch (Exception) { continue; }
                    writer.WritePropertyName(prop.Name);
                    WriteValue(writer, value, open, depth + 1);
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (IsEngineMember(field) && !type.IsValueType)
                        continue;
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), open, depth + 1);
                }
                writer.WriteEndObject();
            }
            if (!type.IsValueType)
                open.Remove(obj);
        }

        /// <summary>
        /// LitJson has no such namespace filter and exports these members like any others.
        /// </summary>
        private static bool IsEngineMember(MemberInfo member)
        {
            string ns = member.DeclaringType.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }
    }
}
