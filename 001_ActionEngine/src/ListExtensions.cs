using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// The item at index, or defaultValue when the list (or array) is null or the index is outside
    /// it.
    /// </summary>
    public static T GetValue<T>(this IList<T> list, int index, T defaultValue)
    {
        return list != null && index >= 0 && index < list.Count ? list[index] : defaultValue;
    }

    public static bool IsValidIndex<T>(this List<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    /// <summary>
    /// The last item; throws for an empty list.
    /// </summary>
    public static T Last<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// Puts the items in a random order (Fisher-Yates on UnityEngine.Random, so a seeded run
    /// repeats).
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// A typed copy of a JSON list; null stays null. Items that are not T throw InvalidCastException.
    /// </summary>
    public static List<T> ToGeneric<T>(this List<object> list)
    {
        if (list == null)
        {
            return null;
        }

        var result = new List<T>(list.Count);
        for (int i = 0; i < list.Count; ++i)
        {
            result.Add((T)list[i]);
        }
        return result;
    }
}
