// Stand-in for the game engine (UnityEngine): JsonUtility with the engine serializer's rules (public and [SerializeField] fields,
// arrays, lists, nested [Serializable] classes; enums as numbers); its reader also serves Resources.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            Json.WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = SerializedFields.NewInstance(type);
            Json.Read(JsonNode.Parse(json).AsObject(), obj, null);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Json.Read(JsonNode.Parse(json).AsObject(), objectToOverwrite, null);
        }
    }

    internal static class Json
    {
        static void Indent(StringBuilder sb, bool pretty, int level)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', level * 4);
        }

        internal static void WriteObject(StringBuilder sb, object obj, bool pretty, int level)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields.Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, level + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, level + 1);
            }
            if (!first) Indent(sb, pretty, level);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int level)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                sb.Append("{\"instanceID\":").Append(o == null ? 0 : o.GetInstanceID()).Append('}');
            }
            else if (type == typeof(string)) WriteString(sb, (string)value ?? string.Empty);
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(char)) sb.Append((int)(char)value);
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (SerializedFields.ElementType(type) != null)
            {
                Type e = SerializedFields.ElementType(type);
                sb.Append('[');
                bool first = true;
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Indent(sb, pretty, level + 1);
                        WriteValue(sb, item, e, pretty, level + 1);
                    }
                }
                if (!first) Indent(sb, pretty, level);
                sb.Append(']');
            }
            else WriteObject(sb, value ?? SerializedFields.NewInstance(type), pretty, level);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // Sets the serialized fields of `obj` present in `json` (by name, or a [FormerlySerializedAs] name); others keep their value.
        // `reference` turns a JSON value into an object reference; without it references are left as they are.
        internal static void Read(JsonObject json, object obj, Func<JsonNode, Type, Object> reference)
        {
            foreach (FieldInfo f in SerializedFields.Fields(obj.GetType()))
            {
                if (!json.TryGetPropertyValue(f.Name, out JsonNode node))
                {
                    bool found = false;
                    foreach (Serialization.FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
                    {
                        if (json.TryGetPropertyValue(old.oldName, out node)) { found = true; break; }
                    }
                    if (!found) continue;
                }
                if (typeof(Object).IsAssignableFrom(f.FieldType) && reference == null) continue;
                if (node == null && typeof(Object).IsAssignableFrom(f.FieldType)) SerializedFields.leftEmpty.GetOrCreateValue(obj).Add(f.Name);
                f.SetValue(obj, Value(node, f.FieldType, f.GetValue(obj), reference));
            }
        }

        static object Value(JsonNode node, Type type, object existing, Func<JsonNode, Type, Object> reference)
        {
            if (typeof(Object).IsAssignableFrom(type)) return reference == null ? null : reference(node, type);
            if (type == typeof(string)) return node == null ? string.Empty : node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (type.IsEnum)
            {
                if (node == null) return Enum.ToObject(type, 0);
                if (node.GetValueKind() == System.Text.Json.JsonValueKind.String) return Enum.Parse(type, node.GetValue<string>(), true);
                return Enum.ToObject(type, (long)node.GetValue<double>());
            }
            if (type == typeof(bool)) return node != null && node.GetValue<bool>();
            if ((type == typeof(long) || type == typeof(ulong)) && node is JsonValue v && v.TryGetValue(out long l))
            {
                return type == typeof(long) ? (object)l : (ulong)l;
            }
            if (type.IsPrimitive)
            {
                double d = node == null ? 0 : node.GetValueKind() == System.Text.Json.JsonValueKind.String
                    ? double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture) : node.GetValue<double>();
                return type == typeof(char) ? (object)(char)d : Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            Type e = SerializedFields.ElementType(type);
            if (e != null)
            {
                JsonArray array = node as JsonArray ?? new JsonArray();
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(e, array.Count);
                    for (int i = 0; i < array.Count; i++) a.SetValue(Value(array[i], e, null, reference), i);
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in array) list.Add(Value(item, e, null, reference));
                return list;
            }
            object target = existing ?? SerializedFields.NewInstance(type);
            if (node is JsonObject o) Read(o, target, reference);
            return target;
        }
    }
}
