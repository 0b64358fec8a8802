using System;
using System.Collections.Generic;

/// <summary>
/// Listeners registered under an event interface T (one of TBase's), and calls to all of them.
/// Each listener is kept once per interface, in the order registered. A listener registered during
/// an Emit is called from the next Emit; one unregistered during an Emit is not called by it.
/// </summary>
public sealed class EventInterfaceRegistry<TBase>
{
    private readonly Dictionary<Type, List<object>> listeners_ = new Dictionary<Type, List<object>>();

    // The Emit in progress (innermost first): its interface, its handler, and the listeners it
    // has already called.
    private readonly List<Emission> emissions_ = new List<Emission>();

    private sealed class Emission
    {
        public Type type;
        public Action<object> call;
        public readonly HashSet<object> called = new HashSet<object>();
    }

    public void Register<T>(T listener) where T : TBase
    {
        List<object> list;
        if (!listeners_.TryGetValue(typeof(T), out list))
        {
            list = new List<object>();
            listeners_.Add(typeof(T), list);
        }
        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    public void Unregister<T>(T listener) where T : TBase
    {
        List<object> list;
        if (listeners_.TryGetValue(typeof(T), out list))
        {
            list.Remove(listener);
        }
    }

    /// <summary>
    /// Calls handler with every listener registered under T.
    /// </summary>
    public void Emit<T>(Action<T> handler) where T : TBase
    {
        List<object> list;
        if (!listeners_.TryGetValue(typeof(T), out list) || list.Count == 0)
        {
            return;
        }

        var emission = new Emission
        {
            type = typeof(T),
            call = x => handler((T)x),
        };
        emissions_.Add(emission);
        try
        {
            var snapshot = list.ToArray();
            for (int i = 0; i < snapshot.Length; ++i)
            {
                var listener = snapshot[i];
                // Skipped when it left meanwhile, or a WaitFor already called it.
                if (!list.Contains(listener) || !emission.called.Add(listener))
                {
                    continue;
                }
                emission.call(listener);
            }
        }
        finally
        {
            emissions_.Remove(emission);
        }
    }

    /// <summary>
    /// Used inside a handler of the Emit of T in progress: calls that handler with listener now,
    /// unless this Emit has already called it, so its state is up to date before the calling
    /// handler goes on; the Emit then does not call it again. Outside an Emit of T it does
    /// nothing.
    /// </summary>
    public void WaitFor<T>(T listener) where T : TBase
    {
        for (int i = emissions_.Count - 1; i >= 0; --i)
        {
            var emission = emissions_[i];
            if (emission.type != typeof(T))
            {
                continue;
            }
            if (emission.called.Add(listener))
            {
                emission.call(listener);
            }
            return;
        }
    }
}
