// Stand-in for the Unity engine (UnityEngine.Component / Behaviour): a part of a GameObject; forwards lookups to its object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject
        {
            get { return gameObject_; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(gameObject_, null) ? null : gameObject_.transform; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject_.CompareTag(tag);
        }

        public Component GetComponent(Type type)
        {
            return gameObject_.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return gameObject_.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject_.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject_.GetComponentInParent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject_.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject_.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject_.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            gameObject_.GetComponentsInChildren<T>(includeInactive, result);
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            gameObject_.GetComponentsInParent<T>(includeInactive, results);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject_.SendMessage(methodName, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            gameObject_.SendMessageUpwards(methodName, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value)
                {
                    return;
                }
                enabled_ = value;
                PlayerLoop.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get
            {
                return enabled_ && IsAlive(gameObject_) && gameObject_.activeInHierarchy;
            }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    /// <summary>
    /// Only two of Unity's HideFlags members are defined here; Unity also has None,
    /// HideInHierarchy, HideInInspector and the other single flags that these two combine.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61,
    }
}
