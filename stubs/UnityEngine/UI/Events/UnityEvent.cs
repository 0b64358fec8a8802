// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent, UnityEvent<T>, UnityAction): plain listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Keeps the listeners added at run time. Invoke calls them in the order they were added; a
    /// listener added or removed during an Invoke takes effect from the next Invoke.
    /// </summary>
    public abstract class UnityEventBase
    {
        // Run-time listeners are not serialized: a copied object (Instantiate) starts with none.
        [System.NonSerialized]
        List<System.Delegate> listeners_;

        public void RemoveAllListeners()
        {
            listeners_ = null;
        }

        internal void AddDelegate(System.Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (listeners_ == null)
            {
                listeners_ = new List<System.Delegate>();
            }
            listeners_.Add(call);
        }

        internal void RemoveDelegate(System.Delegate call)
        {
            // Removes every registration of the same target and method.
            if (listeners_ != null)
            {
                listeners_.RemoveAll(d => d.Equals(call));
            }
        }

        internal System.Delegate[] Snapshot()
        {
            return listeners_ == null ? new System.Delegate[0] : listeners_.ToArray();
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
