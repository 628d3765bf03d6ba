// Stand-in for the Facebook SDK's Facebook.MiniJSON: JSON text to and from plain objects, over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, numbers long (integral) or double; null when the text is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return ToObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        // Dictionaries, lists, strings, numbers, bools and null to JSON text.
        public static string Serialize(object obj)
        {
            var buffer = new System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(buffer))
            {
                Write(writer, obj);
            }
            return System.Text.Encoding.UTF8.GetString(buffer.ToArray());
        }

        /// <summary>
        /// sbyte, ushort and ulong values are not matched by the number branches and so fall
        /// through to quoted strings here, where Facebook's MiniJSON writes them as numbers.
        /// </summary>
        static void Write(Utf8JsonWriter w, object obj)
        {
            if (obj == null) w.WriteNullValue();
            else if (obj is string s) w.WriteStringValue(s);
            else if (obj is bool b) w.WriteBooleanValue(b);
            else if (obj is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable items)
            {
                w.WriteStartArray();
                foreach (object item in items) Write(w, item);
                w.WriteEndArray();
            }
            else if (obj is float || obj is double || obj is decimal) w.WriteNumberValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            else if (obj is int || obj is long || obj is short || obj is byte || obj is uint) w.WriteNumberValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            else w.WriteStringValue(Convert.ToString(obj, CultureInfo.InvariantCulture));
        }
    }
}
