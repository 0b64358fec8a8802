// Stand-in for the TinyJSON library (TinyJSON.Variant): a loaded JSON value that Make<T>() decodes into public fields of the given type.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace TinyJSON
{
    /// <summary>
    /// One loaded JSON value. Make&lt;T&gt;() builds a T from it: a class or struct gets its public
    /// instance fields filled from the object members of the same name (fields with no member keep
    /// the values their type gives them, members with no field are skipped); lists from JSON
    /// arrays; enums from their name or their number; numbers, strings and bools converted to the
    /// field's type. (The kinds of fields the game's world data has.)
    /// </summary>
    public sealed class Variant
    {
        readonly JsonElement element_;

        internal Variant(JsonElement element)
        {
            element_ = element;
        }

        public T Make<T>()
        {
            return (T)Decode(element_, typeof(T));
        }

        static object Decode(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return DecodeString(e);
            }
            if (type.IsEnum)
            {
                return DecodeEnum(e, type);
            }
            if (type.IsPrimitive)
            {
                return DecodePrimitive(e, type);
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                return DecodeList(e, type);
            }
            return DecodeObject(e, type);
        }

        static IList DecodeList(JsonElement e, Type listType)
        {
            if (e.ValueKind != JsonValueKind.Array)
            {
                throw new DecodeException("Expected a JSON array for " + listType + ", got " + e.ValueKind);
            }
            var list = (IList)Activator.CreateInstance(listType);
            var elementType = listType.GetGenericArguments()[0];
            foreach (var item in e.EnumerateArray())
            {
                list.Add(Decode(item, elementType));
            }
            return list;
        }

        static object DecodeObject(JsonElement e, Type type)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new DecodeException("Expected a JSON object for " + type + ", got " + e.ValueKind);
            }
            object instance = Activator.CreateInstance(type, true);
            foreach (var member in e.EnumerateObject())
            {
                // This stub fills only public instance fields whose names match the JSON member
                // names exactly. TinyJSON also decodes into non-public fields marked [Include],
                // skips fields marked [Exclude], and accepts the alternate names given by
                // [DecodeAlias].
                var field = type.GetField(member.Name, BindingFlags.Public | BindingFlags.Instance);
                if (field == null || field.IsInitOnly || field.IsLiteral)
                {
                    continue;
                }
                field.SetValue(instance, Decode(member.Value, field.FieldType));
            }
            return instance;
        }

        static object DecodeString(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetRawText();
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: throw new DecodeException("Can't make a string from a JSON " + e.ValueKind);
            }
        }

        static object DecodeEnum(JsonElement e, Type type)
        {
            try
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(type, e.GetString());
                }
                if (e.ValueKind == JsonValueKind.Number)
                {
                    return Enum.ToObject(type, e.GetInt64());
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                throw new DecodeException("Can't make " + type + " from " + e.GetRawText(), ex);
            }
            throw new DecodeException("Can't make " + type + " from a JSON " + e.ValueKind);
        }

        static object DecodePrimitive(JsonElement e, Type type)
        {
            object source;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) source = l;
                    else source = e.GetDouble();
                    break;
                case JsonValueKind.String: source = e.GetString(); break;
                case JsonValueKind.True: source = true; break;
                case JsonValueKind.False: source = false; break;
                default: throw new DecodeException("Can't make " + type + " from a JSON " + e.ValueKind);
            }
            try
            {
                return Convert.ChangeType(source, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                throw new DecodeException("Can't make " + type + " from " + e.GetRawText(), ex);
            }
        }
    }
}
