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

        public string tag
        {
            get { return gameObject_.tag; }
            set { gameObject_.tag = value; }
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

        public Component GetComponent(string type)
        {
            return gameObject_.GetComponent(type);
        }

        public Component GetComponentInChildren(Type t)
        {
            return gameObject_.GetComponentInChildren(t);
        }

        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            return gameObject_.GetComponentInChildren(t, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject_.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject_.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInParent(Type t)
        {
            return gameObject_.GetComponentInParent(t);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject_.GetComponentInParent<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return gameObject_.GetComponents(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject_.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            gameObject_.GetComponents<T>(results);
        }

        public Component[] GetComponentsInChildren(Type t)
        {
            return gameObject_.GetComponentsInChildren(t);
        }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive)
        {
            return gameObject_.GetComponentsInChildren(t, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject_.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject_.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            gameObject_.GetComponentsInChildren<T>(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            gameObject_.GetComponentsInChildren<T>(includeInactive, result);
        }

        public Component[] GetComponentsInParent(Type t)
        {
            return gameObject_.GetComponentsInParent(t);
        }

        public Component[] GetComponentsInParent(Type t, bool includeInactive)
        {
            return gameObject_.GetComponentsInParent(t, includeInactive);
        }

        public T[] GetComponentsInParent<T>()
        {
            return gameObject_.GetComponentsInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return gameObject_.GetComponentsInParent<T>(includeInactive);
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            gameObject_.GetComponentsInParent<T>(includeInactive, results);
        }

        public void SendMessage(string methodName)
        {
            gameObject_.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject_.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject_.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObject_.SendMessage(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            gameObject_.SendMessageUpwards(methodName);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            gameObject_.SendMessageUpwards(methodName, value);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            gameObject_.SendMessageUpwards(methodName, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            gameObject_.SendMessageUpwards(methodName, value, options);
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

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }
}
