// Stand-in for the Unity engine's player loop (no Unity type; the host drives it): calls the MonoBehaviour messages in Unity's order, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop that Unity runs. The host calls RunFrame (or RunFrames) and each frame does, in order:
    /// pending scene loads, Start of new scripts, Update, coroutines (yield null, WaitForSeconds,
    /// ...), the Updating event, LateUpdate, the LateUpdating event, WaitForEndOfFrame coroutines, destroys, then
    /// Time advances by a fixed 1/60 s (scaled by Time.timeScale). Exceptions thrown by scripts are logged
    /// (Debug.LogException) and the frame goes on, as in Unity.
    /// </summary>
    public static class PlayerLoop
    {
        public static event Action Updating;
        public static event Action LateUpdating;

        /// <summary>Set by Application.Quit; the host ends its loop when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static int buildingAssets_;
        internal static int frame_;
        internal static bool insideFrame_;

        static readonly List<GameObject> objects_ = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startPending_ = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue_ = new List<KeyValuePair<Object, double>>();
        static readonly List<Component> deferred_ = new List<Component>();
        static readonly List<KeyValuePair<Component, int>> deferredFill_ = new List<KeyValuePair<Component, int>>();
        static int deferAwake_;
        static readonly Dictionary<(Type, string, int), MethodInfo> messages_ = new Dictionary<(Type, string, int), MethodInfo>();

        // ---- host side ----

        public static void RunFrame()
        {
            insideFrame_ = true;
            frame_++;
            Application.mainThread_ = Environment.CurrentManagedThreadId;
            try
            {
                Input.BeginFrame();
                SceneManagement.SceneManager.ProcessPending();
                RunStarts();
                // RunFrame calls only Update and LateUpdate from the update messages. It calls no
                // FixedUpdate, physics or rendering messages, unlike Unity, which calls
                // FixedUpdate at its fixed timestep.
                RunMessage("Update");
                Coroutine.RunPhase(false);
                Raise(Updating);
                RunMessage("LateUpdate");
                Raise(LateUpdating);
                Coroutine.RunPhase(true);
                // Due destroys run here, after the WaitForEndOfFrame coroutines have resumed.
                // Unity does its delayed destroys before rendering, so before those coroutines
                // resume.
                ProcessDestroys();
            }
            finally
            {
                Time.Advance();
                insideFrame_ = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy are called) and resets Time, Input, scenes and
        /// loaded resources; used between tests.</summary>
        public static void Reset()
        {
            foreach (var go in objects_.ToArray())
            {
                if (go.transform_.parent_ == null)
                {
                    try
                    {
                        DestroyNow(go);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            objects_.Clear();
            behaviours_.Clear();
            startPending_.Clear();
            destroyQueue_.Clear();
            deferred_.Clear();
            deferredFill_.Clear();
            deferAwake_ = 0;
            Coroutine.Clear();
            frame_ = 0;
            insideFrame_ = false;
            Application.mainThread_ = Environment.CurrentManagedThreadId;
            Application.ClearLogHandlers();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Random.InitState(0);
        }

        public static void SendApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void SendToAll(string message, object arg)
        {
            foreach (var mb in behaviours_.ToArray())
            {
                if (!Object.IsAlive(mb) || !mb.gameObject_.activeInHierarchy)
                {
                    continue;
                }
                var m = FindMessage(mb.GetType(), message, arg == null ? 0 : 1);
                if (m != null)
                {
                    Call(mb, m, arg == null ? null : new object[] { arg });
                }
            }
        }

        static void Raise(Action a)
        {
            if (a == null)
            {
                return;
            }
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- the objects ----

        internal static void Register(GameObject go)
        {
            if (!go.isAsset_)
            {
                objects_.Add(go);
            }
        }

        internal static GameObject[] AllObjects()
        {
            return objects_.ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in objects_.ToArray())
            {
                if (go.destroyed_ || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (var c in go.components_.ToArray())
                {
                    if (!c.destroyed_ && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name_ + " because it doesn't allow multiple instances.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            var comp = AddComponentNoFill(go, type);
            if (deferAwake_ > 0 && !go.isAsset_)
            {
                deferredFill_.Add(new KeyValuePair<Component, int>(comp, Placeholders.depth_));
            }
            else
            {
                Placeholders.Fill(comp);
            }
            if (go.activeInHierarchy)
            {
                AwakeAndEnable(comp);
            }
            return comp;
        }

        // Adds the component (and what it requires) without placeholders or Awake: for building prefabs.
        internal static Component AddComponentNoFill(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
                    {
                        AddComponentNoFill(go, t);
                    }
                }
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.gameObject_ = go;
            go.components_.Add(comp);
            return comp;
        }

        // A GameObject has one Transform; adding a Transform subclass (RectTransform) takes its place.
        static Component ReplaceTransform(GameObject go, Type type)
        {
            var old = go.transform_;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            var t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject_ = go;
            t.localPosition_ = old.localPosition_;
            t.localRotation_ = old.localRotation_;
            t.localScale_ = old.localScale_;
            t.parent_ = old.parent_;
            if (old.parent_ != null)
            {
                int i = old.parent_.children_.IndexOf(old);
                old.parent_.children_[i] = t;
            }
            t.children_.AddRange(old.children_);
            foreach (var c in t.children_)
            {
                c.parent_ = t;
            }
            old.children_.Clear();
            go.components_[go.components_.IndexOf(old)] = t;
            go.transform_ = t;
            old.destroyed_ = true;
            return t;
        }

        // ---- lifecycle ----

        /// <summary>Host side: runs build (which creates objects and sets their fields) as a scene load does:
        /// the placeholders for fields still unset, then Awake/OnEnable, come only when build is done, as Unity
        /// loads a scene's objects with their fields before it wakes any of them. Scene builders run this way.</summary>
        public static void Build(Action build)
        {
            deferAwake_++;
            try
            {
                build();
            }
            finally
            {
                EndDeferAwake();
            }
        }

        static void EndDeferAwake()
        {
            if (deferAwake_ > 1)
            {
                deferAwake_--;
                return;
            }
            // Still deferring: placeholders made now wait too.
            while (deferredFill_.Count > 0)
            {
                var fills = deferredFill_.ToArray();
                deferredFill_.Clear();
                foreach (var p in fills)
                {
                    if (!Object.IsAlive(p.Key))
                    {
                        continue;
                    }
                    int saved = Placeholders.depth_;
                    Placeholders.depth_ = p.Value;
                    try
                    {
                        Placeholders.Fill(p.Key);
                    }
                    finally
                    {
                        Placeholders.depth_ = saved;
                    }
                }
            }
            deferAwake_--;
            var list = deferred_.ToArray();
            deferred_.Clear();
            foreach (var c in list)
            {
                if (Object.IsAlive(c) && c.gameObject_.activeInHierarchy)
                {
                    AwakeAndEnable(c);
                }
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed_)
            {
                return;
            }
            if (deferAwake_ > 0)
            {
                if (!deferred_.Contains(mb))
                {
                    deferred_.Add(mb);
                }
                return;
            }
            if (!mb.awakeCalled_)
            {
                mb.awakeCalled_ = true;
                behaviours_.Add(mb);
                CallMessage(mb, "Awake");
            }
            if (mb.enabled_ && !mb.enableCalled_ && !mb.destroyed_ && mb.gameObject_.activeInHierarchy)
            {
                mb.enableCalled_ = true;
                if (!mb.startCalled_ && !startPending_.Contains(mb))
                {
                    startPending_.Add(mb);
                }
                CallMessage(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled_)
            {
                return;
            }
            mb.enableCalled_ = false;
            CallMessage(mb, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !Object.IsAlive(mb) || ReferenceEquals(mb.gameObject_, null))
            {
                return;
            }
            if (mb.enabled_)
            {
                if (mb.gameObject_.activeInHierarchy)
                {
                    AwakeAndEnable(mb);
                }
            }
            else
            {
                Disable(mb);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                ActivateTree(go);
            }
            else if (wasActive && !now)
            {
                DeactivateTree(go);
            }
        }

        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            OnActiveChanged(go, wasActive);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components_.ToArray())
            {
                AwakeAndEnable(c);
            }
            foreach (var child in go.transform_.children_.ToArray())
            {
                ActivateTree(child.gameObject_);
            }
        }

        // Called for an object that was active in the hierarchy and no longer is.
        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components_.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    Coroutine.StopAll(mb);
                }
            }
            foreach (var child in go.transform_.children_.ToArray())
            {
                if (child.gameObject_.activeSelf_)
                {
                    DeactivateTree(child.gameObject_);
                }
            }
        }

        static void RunStarts()
        {
            while (startPending_.Count > 0)
            {
                var list = startPending_.ToArray();
                startPending_.Clear();
                foreach (var mb in list)
                {
                    if (!Object.IsAlive(mb) || mb.startCalled_ || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb.startCalled_ = true;
                    var result = CallMessage(mb, "Start") as IEnumerator;
                    if (result != null && Object.IsAlive(mb) && mb.gameObject_.activeInHierarchy)
                    {
                        mb.StartCoroutine(result);
                    }
                }
            }
        }

        static void RunMessage(string message)
        {
            foreach (var mb in behaviours_.ToArray())
            {
                if (mb.startCalled_ && !mb.destroyed_ && mb.isActiveAndEnabled)
                {
                    CallMessage(mb, message);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue_.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                double now = Time.timeAsDouble + 1e-9;
                for (int i = 0; i < destroyQueue_.Count; i++)
                {
                    if (destroyQueue_[i].Value <= now)
                    {
                        due.Add(destroyQueue_[i].Key);
                        destroyQueue_.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (var o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                var parent = go.transform_.parent_;
                DestroyTree(go);
                if (parent != null)
                {
                    parent.children_.Remove(go.transform_);
                }
                return;
            }
            var t = obj as Transform;
            if (t != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    Coroutine.StopAll(mb);
                    if (mb.awakeCalled_ && !mb.destroyCalled_)
                    {
                        mb.destroyCalled_ = true;
                        CallMessage(mb, "OnDestroy");
                    }
                    behaviours_.Remove(mb);
                }
                if (!ReferenceEquals(c.gameObject_, null))
                {
                    c.gameObject_.components_.Remove(c);
                }
                c.destroyed_ = true;
                return;
            }
            var so = obj as ScriptableObject;
            if (so != null)
            {
                var m = FindMessage(so.GetType(), "OnDisable", 0);
                if (m != null)
                {
                    Call(so, m, null);
                }
                m = FindMessage(so.GetType(), "OnDestroy", 0);
                if (m != null)
                {
                    Call(so, m, null);
                }
            }
            obj.destroyed_ = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed_)
            {
                return;
            }
            foreach (var c in go.components_.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                Coroutine.StopAll(mb);
                if (mb.awakeCalled_ && !mb.destroyCalled_)
                {
                    mb.destroyCalled_ = true;
                    CallMessage(mb, "OnDestroy");
                }
                behaviours_.Remove(mb);
            }
            foreach (var child in go.transform_.children_.ToArray())
            {
                DestroyTree(child.gameObject_);
            }
            foreach (var c in go.components_)
            {
                c.destroyed_ = true;
            }
            go.destroyed_ = true;
            objects_.Remove(go);
        }

        // ---- messages by reflection ----

        /// <summary>Finds a message method (any visibility, most derived first). argCount: 0 or 1 exactly, or -1
        /// for "0, else 1".</summary>
        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (messages_.TryGetValue(key, out found))
            {
                return found;
            }
            if (argCount < 0)
            {
                found = FindMessage(type, name, 0) ?? FindMessage(type, name, 1);
            }
            else
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            messages_[key] = found;
            return found;
        }

        internal static object CallMessage(Object target, string name)
        {
            var m = FindMessage(target.GetType(), name, 0);
            return m == null ? null : Call(target, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (args == null && m.GetParameters().Length == 1)
            {
                var pt = m.GetParameters()[0].ParameterType;
                args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
