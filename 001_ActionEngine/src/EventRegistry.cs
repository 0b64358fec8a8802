using System;
using System.Collections.Generic;

/// <summary>
/// Callbacks listening for messages by key. Emit calls those listening for that key in the
/// order they started listening; one that stops listening during an Emit is not called by it.
/// </summary>
public sealed class EventRegistry<TKey>
{
    private readonly Dictionary<TKey, List<Action>> listeners_ = new Dictionary<TKey, List<Action>>();

    public void Listen(TKey key, Action listener)
    {
        List<Action> list;
        if (!listeners_.TryGetValue(key, out list))
        {
            list = new List<Action>();
            listeners_.Add(key, list);
        }
        list.Add(listener);
    }

    /// <summary>
    /// Removes one registration of listener for key.
    /// </summary>
    public void Unlisten(TKey key, Action listener)
    {
        List<Action> list;
        if (listeners_.TryGetValue(key, out list))
        {
            list.Remove(listener);
        }
    }

    public void Emit(TKey key)
    {
        List<Action> list;
        if (!listeners_.TryGetValue(key, out list))
        {
            return;
        }

        var snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; ++i)
        {
            if (list.Contains(snapshot[i]))
            {
                snapshot[i]();
            }
        }
    }
}
