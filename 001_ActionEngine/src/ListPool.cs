using System.Collections.Generic;

/// <summary>
/// Shared empty lists for short use: Get one, fill it, and Release it when done.
/// </summary>
public static class ListPool<T>
{
    private static readonly Stack<List<T>> pooled_ = new Stack<List<T>>();

    public static List<T> Get()
    {
        return pooled_.Count > 0 ? pooled_.Pop() : new List<T>();
    }

    /// <summary>
    /// The list is cleared and kept for the next Get.
    /// </summary>
    public static void Release(List<T> list)
    {
        list.Clear();
        pooled_.Push(list);
    }
}
