// Stand-in for UnityEngine's JsonUtility: public and [SerializeField] fields only, nested [Serializable] types, lists and arrays, enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Writes an object's serialized fields to JSON through a Utf8JsonWriter and reads them back
    /// from a parsed JsonElement. Fields keeps script-declared or plain serialized fields whose
    /// type is one element type, or a one-dimensional array or List of one. WriteValue then chooses
    /// by declared type: NaN or infinite numbers become 0, engine objects become an instanceID
    /// object, and a null nested class becomes a fresh default instance. Objects past MaxDepth come
    /// out as {}. FromJson builds the target with a parameterless constructor or an uninitialized
    /// object, then sets only the fields whose JSON kind fits. Mismatched or absent fields keep
    /// their constructed values, and engine object fields are never read. Arrays and lists are
    /// rebuilt, with defaults for bad items.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        // ---- writing ----

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList) return "{}";
            using (MemoryStream ms = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions
                {
                    Indented = prettyPrint,
                    IndentSize = 4,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                    SkipValidation = true
                };
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, options))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        // The fields the engine writes: a script's own fields (not the engine base classes'), or every serialized field of a plain type.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            bool engineObject = typeof(Object).IsAssignableFrom(type);
            foreach (FieldInfo f in Cloner.SerializedFields(type, typeof(Object)))
            {
                if (engineObject && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                if (!IsWritable(f.FieldType)) continue;
                yield return f;
            }
        }

        static bool IsWritable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        static bool IsElementType(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return typeof(Object).IsAssignableFrom(t) || Cloner.IsSerializableValue(t) || t == typeof(decimal);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type declared, int depth)
        {
            if (declared == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (declared == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (declared == typeof(float) || declared == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNumberValue(0);
                else if (declared == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
                return;
            }
            if (declared.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (declared == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
            if (declared == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (declared == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (declared.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (typeof(Object).IsAssignableFrom(declared))
            {
                Object o = v as Object;
                w.WriteStartObject();
                w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (declared.IsArray || v is IList || (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = declared.IsArray ? declared.GetElementType() : declared.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                    foreach (object item in (IList)v) WriteValue(w, item, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            // A nested serializable class or struct; a null class is written with its default values, as the engine does.
            WriteObject(w, v ?? NewInstance(declared), depth + 1);
        }

        // ---- reading ----

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonElement root = Parse(json);
            object obj = NewInstance(type);
            ReadFields(obj, root, 0);
            return obj;
        }

        static JsonElement Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            JsonElement root = doc.RootElement.Clone();
            doc.Dispose();
            if (root.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return root;
        }

        static void ReadFields(object obj, JsonElement el, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                JsonElement v;
                if (!el.TryGetProperty(f.Name, out v)) continue;
                object value;
                if (TryRead(v, f.FieldType, f.GetValue(obj), depth, out value)) f.SetValue(obj, value);
            }
        }

        static bool TryRead(JsonElement el, Type type, object existing, int depth, out object value)
        {
            value = null;
            JsonValueKind kind = el.ValueKind;
            if (type == typeof(string))
            {
                if (kind == JsonValueKind.String) { value = el.GetString(); return true; }
                if (kind == JsonValueKind.Null) { value = ""; return true; }
                return false;
            }
            if (type == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False) { value = kind == JsonValueKind.True; return true; }
                if (kind == JsonValueKind.Number) { value = el.GetDouble() != 0; return true; }
                return false;
            }
            if (type.IsEnum)
            {
                if (kind == JsonValueKind.Number) { value = Enum.ToObject(type, (long)el.GetDouble()); return true; }
                if (kind == JsonValueKind.String && Enum.IsDefined(type, el.GetString())) { value = Enum.Parse(type, el.GetString()); return true; }
                return false;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (kind != JsonValueKind.Number) return false;
                if (type == typeof(float)) value = (float)el.GetDouble();
                else if (type == typeof(double)) value = el.GetDouble();
                else if (type == typeof(decimal)) value = el.GetDecimal();
                else if (type == typeof(ulong)) value = el.TryGetUInt64(out ulong u) ? u : (ulong)el.GetDouble();
                else if (type == typeof(char)) value = (char)el.GetDouble();
                else
                {
                    long l;
                    if (!el.TryGetInt64(out l)) l = (long)el.GetDouble();
                    value = Convert.ChangeType(unchecked(l), type);
                }
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type)) return false;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                if (kind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in el.EnumerateArray())
                    {
                        object iv;
                        items.Add(TryRead(item, et, null, depth + 1, out iv) ? iv : Default(et));
                    }
                }
                else if (kind != JsonValueKind.Null) return false;
                if (type.IsArray)
                {
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    value = arr;
                }
                else
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    value = list;
                }
                return true;
            }
            if (kind != JsonValueKind.Object) return false;
            object target = existing ?? NewInstance(type);
            ReadFields(target, el, depth + 1);   // a boxed struct is filled in place
            value = target;
            return true;
        }

        static object Default(Type t)
        {
            if (t == typeof(string)) return "";
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
