using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reading and writing the loosely typed dictionaries that JSON data comes in. A value that is
/// missing, null or can't be turned into the wanted type gives the default; numbers are converted
/// between numeric types (JSON gives long and double), and numbers to enums.
/// </summary>
public static class DictionaryExtensions
{
    public static T GetValue<T>(this Dictionary<string, object> dict, string key, T defaultValue = default(T))
    {
        object value;
        if (dict == null || key == null || !dict.TryGetValue(key, out value))
        {
            return defaultValue;
        }

        T result;
        return TryConvert(value, out result) ? result : defaultValue;
    }

    /// <summary>
    /// The converter turns the stored value into T; it is not called for a missing or null value.
    /// </summary>
    public static T GetValue<T>(this Dictionary<string, object> dict, string key, T defaultValue, Func<object, T> converter)
    {
        object value;
        if (dict == null || key == null || !dict.TryGetValue(key, out value) || value == null)
        {
            return defaultValue;
        }

        return converter(value);
    }

    public static V GetValue<K, V>(this Dictionary<K, V> dict, K key, V defaultValue)
    {
        V value;
        if (dict == null || key == null || !dict.TryGetValue(key, out value))
        {
            return defaultValue;
        }

        return value;
    }

    public static T GetValue<T>(this Hashtable table, object key, T defaultValue)
    {
        if (table == null || key == null || !table.ContainsKey(key))
        {
            return defaultValue;
        }

        T result;
        return TryConvert(table[key], out result) ? result : defaultValue;
    }

    /// <summary>
    /// Null when the key is missing or does not hold a dictionary.
    /// </summary>
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
    {
        return dict.GetValue<Dictionary<string, object>>(key, null);
    }

    /// <summary>
    /// Null when the key is missing or does not hold a list.
    /// </summary>
    public static List<object> GetList(this Dictionary<string, object> dict, string key)
    {
        return dict.GetValue<List<object>>(key, null);
    }

    /// <summary>
    /// Returns the value under key, first adding a new V there when there is none.
    /// </summary>
    public static V GetOrCreate<K, V>(this Dictionary<K, V> dict, K key) where V : new()
    {
        V value;
        if (!dict.TryGetValue(key, out value))
        {
            value = new V();
            dict.Add(key, value);
        }

        return value;
    }

    /// <summary>
    /// Adds or replaces the value under key.
    /// </summary>
    public static void SetValue<K, V>(this Dictionary<K, V> dict, K key, V value)
    {
        dict[key] = value;
    }

    private static bool TryConvert<T>(object value, out T result)
    {
        if (value is T)
        {
            result = (T)value;
            return true;
        }

        result = default(T);
        if (value == null)
        {
            return false;
        }

        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        try
        {
            if (type.IsEnum)
            {
                if (value is string)
                {
                    result = (T)Enum.Parse(type, (string)value, true);
                }
                else
                {
                    result = (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                return true;
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                result = (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return true;
            }
        }
        catch (Exception)
        {
            // Left as the default below.
        }

        result = default(T);
        return false;
    }
}
