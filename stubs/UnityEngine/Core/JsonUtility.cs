// Stand-in for Unity's JsonUtility (UnityEngine): public and [SerializeField] fields through System.Text.Json's
// reader and writer, so the game's code can run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic && !f.IsInitOnly || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType))
                        yield return f;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>
        /// Fields whose type derives from UnityEngine.Object are left out of both writing and
        /// reading here, while Unity serializes such a reference as an object holding its
        /// instanceID.
        /// </summary>
        private static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
            || (t.IsArray && t.GetArrayRank() == 1 || IsList(t)) && Supported(ElementType(t)) && !ElementType(t).IsArray && !IsList(ElementType(t))
            || !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
               && (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly && t.IsValueType);

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(char)) w.WriteStringValue(v.ToString());
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (var e in (IEnumerable)v) WriteValue(w, e, ElementType(t), depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type is created here, MonoBehaviour and ScriptableObject too, while Unity's
            // FromJson throws ArgumentException for those types and requires FromJsonOverwrite on
            // an existing instance.
            var target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, objectToOverwrite);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static void ReadInto(JsonElement e, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }

        private static object Read(JsonElement e, Type t, object existing)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t == typeof(char)) return (e.GetString() ?? "\0")[0];
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || IsList(t))
            {
                var et = ElementType(t);
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) list.Add(Read(item, et, null));
                if (!t.IsArray) return list;
                var array = Array.CreateInstance(et, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            var obj = existing ?? Activator.CreateInstance(t, true);
            if (e.ValueKind == JsonValueKind.Object) ReadInto(e, obj);
            return obj;
        }
    }
}
