// Stand-in for the MiniJSON parser core (shared by MiniJSON.Json and the project's MultiOrderedJson): plain, on System.Text.Json's reader.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// Turns JSON text into plain objects: arrays become List&lt;object&gt;, strings string,
    /// true/false bool, null null. How objects and whole numbers come out is chosen by the caller.
    /// </summary>
    internal static class JsonTreeReader
    {
        internal delegate object ObjectBuilder(List<KeyValuePair<string, object>> members);

        static readonly JsonReaderOptions options_ = new JsonReaderOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>
        /// Parses the whole text as one value. Throws JsonException on malformed text.
        /// wholeNumbersAsInt: numbers written without '.', 'e' or 'E' become int when they fit
        /// (long otherwise); if false they become long. Other numbers become double.
        /// </summary>
        internal static object Parse(string json, ObjectBuilder buildObject, bool wholeNumbersAsInt)
        {
            // A leading byte order mark is not JSON; text read from a file may still carry it.
            json = json.TrimStart('\uFEFF');
            var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json), options_);
            if (!reader.Read())
            {
                throw new JsonException("Empty JSON text");
            }
            var value = ReadValue(ref reader, buildObject, wholeNumbersAsInt);
            if (reader.Read())
            {
                throw new JsonException("Extra text after the JSON value");
            }
            return value;
        }

        static object ReadValue(ref Utf8JsonReader reader, ObjectBuilder buildObject, bool wholeNumbersAsInt)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.StartObject:
                {
                    var members = new List<KeyValuePair<string, object>>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                    {
                        string key = reader.GetString();
                        reader.Read();
                        members.Add(new KeyValuePair<string, object>(key, ReadValue(ref reader, buildObject, wholeNumbersAsInt)));
                    }
                    return buildObject(members);
                }
                case JsonTokenType.StartArray:
                {
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        list.Add(ReadValue(ref reader, buildObject, wholeNumbersAsInt));
                    }
                    return list;
                }
                case JsonTokenType.String:
                    return reader.GetString();
                case JsonTokenType.Number:
                    return ReadNumber(ref reader, wholeNumbersAsInt);
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Null:
                    return null;
                default:
                    throw new JsonException("Unexpected token " + reader.TokenType);
            }
        }

        static object ReadNumber(ref Utf8JsonReader reader, bool wholeNumbersAsInt)
        {
            var span = reader.ValueSpan;
            bool whole = span.IndexOf((byte)'.') < 0 && span.IndexOf((byte)'e') < 0 && span.IndexOf((byte)'E') < 0;
            if (whole)
            {
                long l;
                if (reader.TryGetInt64(out l))
                {
                    if (wholeNumbersAsInt && l >= int.MinValue && l <= int.MaxValue)
                    {
                        return (int)l;
                    }
                    return l;
                }
            }
            return reader.GetDouble();
        }
    }
}
