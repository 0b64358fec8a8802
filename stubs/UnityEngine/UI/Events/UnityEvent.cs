// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent, UnityEvent<T>, UnityAction): plain listener lists,
// and the calls saved with an object (a prefab file's target object and method name).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A call saved with the event: a method of a target object, called with the event's
    /// arguments (or none, when the method takes none).
    /// </summary>
    [System.Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;

        internal void Invoke(object[] args)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
            {
                return;
            }
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (var type = m_Target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(flags | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (method.Name != m_MethodName)
                    {
                        continue;
                    }
                    var count = method.GetParameters().Length;
                    if (count == 0 || count == args.Length)
                    {
                        method.Invoke(m_Target, count == 0 ? null : args);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls the saved calls first, then the listeners added at run time. Invoke calls them in the order they were added; a
    /// listener added or removed during an Invoke takes effect from the next Invoke.
    /// </summary>
    public abstract class UnityEventBase
    {
        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Run-time listeners are not serialized: a copied object (Instantiate) starts with none.
        [System.NonSerialized]
        List<System.Delegate> listeners_;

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

        internal void InvokePersistentCalls(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                call.Invoke(args);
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

        public void Invoke()
        {
            InvokePersistentCalls();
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
            InvokePersistentCalls(arg0);
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
