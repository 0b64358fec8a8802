using System;

public static class ArrayExtensions
{
    /// <summary>
    /// Index of the first item equal to value, or -1 (also for a null array).
    /// </summary>
    public static int IndexOf<T>(this T[] array, T value)
    {
        if (array == null)
        {
            return -1;
        }

        return Array.IndexOf(array, value);
    }

    /// <summary>
    /// A new array with value added at the end; a null array counts as empty.
    /// </summary>
    public static T[] Add<T>(this T[] array, T value)
    {
        int length = array == null ? 0 : array.Length;
        var result = new T[length + 1];
        if (length > 0)
        {
            Array.Copy(array, result, length);
        }
        result[length] = value;
        return result;
    }

    /// <summary>
    /// True when both are null, or both have the same items in the same order.
    /// </summary>
    public static bool CompareIntArray(int[] a, int[] b)
    {
        if (a == null || b == null)
        {
            return a == b;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; ++i)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when every item of values is in array.
    /// </summary>
    public static bool ContainsAll<T>(this T[] array, T[] values)
    {
        for (int i = 0; i < values.Length; ++i)
        {
            if (array.IndexOf(values[i]) < 0)
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsValidIndex<T>(this T[] array, int index)
    {
        return array != null && index >= 0 && index < array.Length;
    }

    public static bool IsInRange<T>(this T[] array, int index)
    {
        return array.IsValidIndex(index);
    }

    /// <summary>
    /// The last item; throws for an empty array.
    /// </summary>
    public static T Last<T>(this T[] array)
    {
        return array[array.Length - 1];
    }

    /// <summary>
    /// A new array of newSize holding the old items; slots past the old end get fillValue. A null
    /// array counts as empty.
    /// </summary>
    public static T[] ResizeAndFill<T>(this T[] array, int newSize, T fillValue)
    {
        var result = new T[newSize];
        int oldLength = array == null ? 0 : array.Length;
        int copied = Math.Min(oldLength, newSize);
        if (copied > 0)
        {
            Array.Copy(array, result, copied);
        }
        for (int i = copied; i < newSize; ++i)
        {
            result[i] = fillValue;
        }
        return result;
    }
}
