// Stand-in for the engine: JsonUtility and Resources.Load, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string ToJson(object obj)
        {
            if (obj is null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        /// <summary>
        /// This stub creates any T with Activator, including MonoBehaviour and ScriptableObject
        /// types, and then fills it. Unity's FromJson throws an ArgumentException for types derived
        /// from UnityEngine.Object.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            object target = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite is null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind == JsonValueKind.Object) Overwrite(doc.RootElement, objectToOverwrite);
        }

        static List<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            var result = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(CompilerGeneratedAttribute), false) || f.Name.StartsWith("<")) continue;
                    bool wanted = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), true);
                    if (wanted && Supported(f.FieldType)) result.Add(f);
                }
            return result;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsUnityObject(Type t) => typeof(Object).IsAssignableFrom(t);
        static bool IsNumber(Type t) => t == typeof(int) || t == typeof(uint) || t == typeof(short) || t == typeof(ushort)
            || t == typeof(byte) || t == typeof(long) || t == typeof(float) || t == typeof(double);

        static bool IsNested(Type t) =>
            t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && !t.ContainsGenericParameters
            && (t.IsValueType || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)));

        static bool Supported(Type t)
        {
            if (t == typeof(bool) || t == typeof(string) || t.IsEnum || IsNumber(t) || IsUnityObject(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (IsList(t)) return Supported(t.GetGenericArguments()[0]);
            return IsNested(t);
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, int depth)
        {
            if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value, Inv).ToString(Inv));
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", Inv));
            else if (type == typeof(double)) sb.Append(((double)value).ToString("R", Inv));
            else if (IsNumber(type)) sb.Append(Convert.ToString(value, Inv));
            else if (IsUnityObject(type))
            {
                // Writes a referenced UnityEngine.Object as its name string, or as null. Unity
                // writes such a reference as an object holding its instanceID, so this output
                // differs from Unity's text.
                if (value is null || (value is Component c && c.gameObject is null)) sb.Append("null");
                else WriteString(sb, ((Object)value).name ?? "");
            }
            else if (type.IsArray || IsList(type))
            {
                var elementType = ElementType(type);
                sb.Append('[');
                int count = 0;
                if (value is IList list)
                    foreach (var item in list)
                    {
                        if (count++ > 0) sb.Append(',');
                        WriteValue(sb, item, elementType, depth + 1);
                    }
                sb.Append(']');
            }
            else if (depth > MaxDepth) sb.Append("null");
            else WriteObject(sb, value ?? Activator.CreateInstance(type, true), depth);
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
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", Inv)); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static void Overwrite(JsonElement json, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (json.TryGetProperty(f.Name, out var value))
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
        }

        static object ReadValue(JsonElement e, Type type, object existing)
        {
            if (existing is null && type.IsValueType) existing = Activator.CreateInstance(type);
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum || IsNumber(type))
            {
                if (e.ValueKind != JsonValueKind.Number) return existing;
                string text = e.GetRawText();
                if (type == typeof(float)) return float.Parse(text, NumberStyles.Float, Inv);
                if (type == typeof(double)) return double.Parse(text, NumberStyles.Float, Inv);
                if (type.IsEnum) return Enum.ToObject(type, (long)decimal.Parse(text, NumberStyles.Float, Inv));
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, Inv), type, Inv);
            }
            // Reads a reference back as a new, unregistered object that carries only the name, and
            // reads GameObject and Component fields as null. Unity resolves the instanceID to the
            // existing object.
            if (IsUnityObject(type))
            {
                if (e.ValueKind != JsonValueKind.String || type.IsAbstract) return null;
                if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
                var placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = e.GetString();
                return placeholder;
            }
            if (type.IsArray || IsList(type))
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                var elementType = ElementType(type);
                var items = new List<object>();
                foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, elementType, null));
                IList result = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray) result[i] = items[i]; else result.Add(items[i]);
                return result;
            }
            if (e.ValueKind != JsonValueKind.Object) return existing;
            var nested = existing ?? Activator.CreateInstance(type, true);
            Overwrite(e, nested);
            return nested;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads a JSON file named by the path plus .json from a Resources folder under the app's
        /// base directory and fills a new T from it. Unity instead loads a built asset at that path
        /// from the project's Resources folders, with no JSON file involved. Both return null when
        /// nothing is found.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }
}
