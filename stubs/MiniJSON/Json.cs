// Stand-in for MiniJSON (JSON reader/writer): not the package itself; only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>MiniJSON's façade over System.Text.Json (PlayFabController imports it).</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return JsonCore.Deserialize(json);
        }
    }

    /// <summary>
    /// The one implementation behind MiniJSON.Json and Facebook.MiniJSON.Json. Objects become
    /// Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integral numbers long, other numbers
    /// double; bad JSON gives null.
    /// </summary>
    internal static class JsonCore
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                // Text after the first complete value makes Parse throw, so such input gives null
                // here, whereas MiniJSON reads the first value and ignores whatever follows it.
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = Convert(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    // Here a number becomes a long only when it fits Int64 with no fraction or
                    // exponent, so 1e3 gives the double 1000; MiniJSON decides by the '.' alone
                    // and gives the long 0 for 1e3.
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, WriterOptions))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter w, object value)
        {
            if (value == null)
            {
                w.WriteNullValue();
            }
            else if (value is string s)
            {
                w.WriteStringValue(s);
            }
            else if (value is bool b)
            {
                w.WriteBooleanValue(b);
            }
            else if (value is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable items)
            {
                w.WriteStartArray();
                foreach (object item in items)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else if (value is char c)
            {
                w.WriteStringValue(c.ToString());
            }
            else if (value is float || value is double)
            {
                w.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else if (value is decimal m)
            {
                w.WriteNumberValue(m);
            }
            else if (value is ulong u)
            {
                w.WriteNumberValue(u);
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
            {
                w.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                w.WriteStringValue(value.ToString());
            }
        }
    }
}
