/*
 * Uses reflection to turn a subclass's instance fields into a dictionary and back. Dump runs each
 * field from GetFields through ToPlain and adds the record's own modification time. LoadOverwrite
 * walks the same fields and has nested RecordBase values load their part in place. It lets merge
 * strategies veto plain values and converts the rest with FromPlain, which RecordValue also uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// State whose fields (public and private, of the subclass) dump to a dictionary of plain values
/// (numbers, strings, bools, lists, dictionaries; dates as round-trip strings, enums as numbers)
/// and load back from one. Nested records and record collections are loaded in place.
/// </summary>
public abstract class Record : RecordBase
{
    /// <summary>
    /// Written beside the fields, so a field of this name would be overwritten in Dump.
    /// </summary>
    const string MODIFIED_KEY = "_modifiedUtc";

    readonly Dictionary<string, Func<RecordValue, bool>> mergeStrategies_ = new Dictionary<string, Func<RecordValue, bool>>();

    protected Record()
    {
        // Called from the base constructor before the subclass constructor body runs, so an
        // override must not rely on state set in that body.
        SetupMergeStrategy();
    }

    /// <summary>
    /// Subclasses name here the fields that a load may only overwrite when the incoming value is
    /// accepted.
    /// </summary>
    protected virtual void SetupMergeStrategy()
    {
    }

    protected void SetMergeStrategy(string fieldName, Func<RecordValue, bool> accept)
    {
        mergeStrategies_[fieldName] = accept;
    }

    public override DateTime LastModifiedUtc
    {
        get
        {
            // Children include their own descendants through their overrides.
            var latest = base.LastModifiedUtc;
            foreach (var field in GetFields(GetType()))
            {
                var child = field.GetValue(this) as RecordBase;
                if (child != null && child.LastModifiedUtc > latest)
                {
                    latest = child.LastModifiedUtc;
                }
            }
            return latest;
        }
    }

    public Dictionary<string, object> Dump()
    {
        var dic = new Dictionary<string, object>();
        foreach (var field in GetFields(GetType()))
        {
            dic[field.Name] = ToPlain(field.GetValue(this));
        }
        // Only this record's own time is saved; children save theirs in their own dumps.
        dic[MODIFIED_KEY] = ToPlain(base.LastModifiedUtc);
        return dic;
    }

    /// <summary>
    /// Fields missing from the source keep their values.
    /// </summary>
    public void LoadOverwrite(Dictionary<string, object> source)
    {
        if (source == null)
        {
            return;
        }
        foreach (var field in GetFields(GetType()))
        {
            object incoming;
            if (!source.TryGetValue(field.Name, out incoming))
            {
                continue;
            }
            var current = field.GetValue(this);
            var child = current as RecordBase;
            if (child != null)
            {
                // Nested records load in place, are never replaced, and skip merge strategies.
                child.LoadValue(incoming);
                continue;
            }
            Func<RecordValue, bool> accept;
            // A result of false keeps the current value. Example: v => v.Cast(0) > score keeps a
            // higher local score when the incoming one is lower.
            if (mergeStrategies_.TryGetValue(field.Name, out accept) && !accept(new RecordValue(incoming)))
            {
                continue;
            }
            var valueProperty = ValueProperty(field.FieldType);
            // A wrapper gets its Value set on the existing object; a null wrapper falls through to
            // whole-field assignment.
            if (valueProperty != null && current != null)
            {
                valueProperty.SetValue(current, FromPlain(incoming, valueProperty.PropertyType));
                continue;
            }
            field.SetValue(this, FromPlain(incoming, field.FieldType));
        }
        object modified;
        if (source.TryGetValue(MODIFIED_KEY, out modified))
        {
            LastModifiedUtc = (DateTime)FromPlain(modified, typeof(DateTime));
        }
    }

    internal override object DumpValue()
    {
        return Dump();
    }

    internal override void LoadValue(object source)
    {
        LoadOverwrite(source as Dictionary<string, object>);
    }

    static IEnumerable<FieldInfo> GetFields(Type type)
    {
        // Walks from the runtime type up to, but not including, Record, one level at a time.
        // Private fields of intermediate classes are therefore included, and the own fields of
        // RecordBase and Record never are.
        for (; type != null && type != typeof(Record); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips [NonSerialized] fields and auto-property backing fields, whose names start
                // with '<'.
                if (!field.IsNotSerialized && !field.Name.StartsWith("<"))
                {
                    yield return field;
                }
            }
        }
    }

    /// <summary>
    /// A value kept inside a wrapper object (such as SafeInt) is stored as the plain value.
    /// </summary>
    static PropertyInfo ValueProperty(Type type)
    {
        // Collections and structs never count as wrappers; only classes with a public readable and
        // writable Value do.
        if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(IEnumerable).IsAssignableFrom(type) || type.IsValueType)
        {
            return null;
        }
        var property = type.GetProperty("Value");
        return (property != null && property.CanRead && property.CanWrite) ? property : null;
    }

    internal static object ToPlain(object value)
    {
        if (value == null)
        {
            return null;
        }
        var record = value as RecordBase;
        if (record != null)
        {
            return record.DumpValue();
        }
        if (value is DateTime)
        {
            return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
        }
        if (value is Enum)
        {
            // Saved as a number, so old data follows a renamed member but not a renumbered one.
            return Convert.ToInt64(value);
        }
        if (value is string)
        {
            return value;
        }
        var list = value as IEnumerable;
        if (list != null)
        {
            // Any other sequence becomes a List<object>, with each item converted in turn.
            var plain = new List<object>();
            foreach (var item in list)
            {
                plain.Add(ToPlain(item));
            }
            return plain;
        }
        var valueProperty = ValueProperty(value.GetType());
        if (valueProperty != null)
        {
            return valueProperty.GetValue(value);
        }
        return value;
    }

    internal static object FromPlain(object value, Type type)
    {
        var underlying = Nullable.GetUnderlyingType(type);
        if (value == null)
        {
            // Null gives null for references and nullables and the default otherwise, e.g. 0 for
            // int.
            return (underlying != null || !type.IsValueType) ? null : Activator.CreateInstance(type);
        }
        if (underlying != null)
        {
            type = underlying;
        }
        // Arrays are excluded so that they are always rebuilt element by element.
        if (type.IsInstanceOfType(value) && !type.IsArray)
        {
            return value;
        }
        if (type.IsEnum)
        {
            var name = value as string;
            // Accepts a member name or a number; numbers the enum does not define still convert.
            return name != null ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        if (type == typeof(DateTime))
        {
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        if (type.IsArray)
        {
            // The source must be an IList, such as the List<object> that ToPlain makes.
            var items = (IList)value;
            var elementType = type.GetElementType();
            var array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; ++i)
            {
                array.SetValue(FromPlain(items[i], elementType), i);
            }
            return array;
        }
        // Everything else goes through IConvertible: a long 5 from JSON into an int field gives 5.
        // A value that is not IConvertible, such as a List<object> for a List<int> field, throws
        // InvalidCastException.
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// An incoming value handed to a merge strategy.
/// </summary>
public struct RecordValue
{
    readonly object value_;

    public RecordValue(object value)
    {
        value_ = value;
    }

    public T Cast<T>(T defaultValue)
    {
        // Null yields defaultValue; other values convert through FromPlain and throw if they do
        // not fit T.
        return value_ == null ? defaultValue : (T)Record.FromPlain(value_, typeof(T));
    }
}
