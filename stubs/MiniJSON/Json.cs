// Stand-in for the MiniJSON library (MiniJSON.Json): plain JSON to and from Dictionary/List/primitives, on System.Text.Json.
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
    public static class Json
    {
        /// <summary>
        /// Parses JSON text: objects become Dictionary&lt;string, object&gt; (a repeated key keeps
        /// its last value), arrays List&lt;object&gt;, whole numbers long, other numbers double,
        /// then string, bool and null. Returns null for null or malformed text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return JsonTreeReader.Parse(json, BuildDictionary, false);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object BuildDictionary(List<KeyValuePair<string, object>> members)
        {
            var dict = new Dictionary<string, object>(members.Count);
            for (int i = 0; i < members.Count; i++)
            {
                dict[members[i].Key] = members[i].Value;
            }
            return dict;
        }

        static readonly JsonWriterOptions writerOptions_ = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            SkipValidation = true,
        };

        /// <summary>
        /// Writes a value as compact JSON: any IDictionary as an object (keys by their text), any
        /// IList as an array, strings, bools, numbers and null as such; anything else as the
        /// string of its ToString().
        /// </summary>
        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, writerOptions_))
                {
                    WriteValue(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IList)
            {
                writer.WriteStartArray();
                foreach (var item in (IList)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is char)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is float)
            {
                WriteReal(writer, (float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                WriteReal(writer, d, d.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is int || value is uint || value is long || value is sbyte
                     || value is byte || value is short || value is ushort || value is ulong)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture), true);
            }
            else
            {
                writer.WriteStringValue(value.ToString());
            }
        }

        static void WriteReal(Utf8JsonWriter writer, double value, string text)
        {
            // JSON has no NaN or infinity; those are written as null.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteRawValue(text, true);
            }
        }
    }
}
