// Stand-in for the Unity engine (UnityEngine.Object): identity, name, Unity's "== null" for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId_;

        readonly int instanceId_;
        internal string name_ = "";
        // Set once the object is really gone (after Destroy's end of frame, or DestroyImmediate).
        internal bool destroyed_;

        public Object()
        {
            // Ids here count up from 1, while Unity hands out its own ids, negative for objects
            // created at runtime.
            instanceId_ = System.Threading.Interlocked.Increment(ref nextInstanceId_);
        }

        public string name
        {
            get
            {
                var c = this as Component;
                if (c != null && !ReferenceEquals(c.gameObject_, null))
                {
                    return c.gameObject_.name_;
                }
                return name_;
            }
            set
            {
                var c = this as Component;
                if (c != null && !ReferenceEquals(c.gameObject_, null))
                {
                    c.gameObject_.name_ = value;
                    return;
                }
                name_ = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId_;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return instanceId_;
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return Compare(this, o);
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed_;
        }

        static bool Compare(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull && yNull)
            {
                return true;
            }
            if (xNull || yNull)
            {
                return false;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y)
        {
            return Compare(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !Compare(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset with an
        /// error unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            var c = target as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (!IsAlive(go))
            {
                return;
            }
            // The root of any object passed is marked here, while Unity applies DontDestroyOnLoad
            // only to root objects and logs a warning otherwise.
            go.transform.root.gameObject.dontDestroyOnLoad_ = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in PlayerLoop.FindObjects(type, false))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in PlayerLoop.FindObjects(typeof(T), false))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }
}
