// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders that the host registers by name; no scene files.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string name_;

        internal Scene(string name)
        {
            name_ = name;
        }

        public string name
        {
            get { return name_ ?? ""; }
        }

        /// <summary>The root objects of the scene (the objects not kept by DontDestroyOnLoad).</summary>
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in PlayerLoop.AllObjects())
            {
                if (go.transform_.parent_ == null && !go.dontDestroyOnLoad_)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// LoadScene / LoadSceneAsync load at the start of a coming frame (as in Unity, not at once): the old
    /// scene's root objects (not those kept by DontDestroyOnLoad) are destroyed, then the builder that the host
    /// registered for the name creates the new scene's objects, inside PlayerLoop.Build (placeholders and
    /// Awake/OnEnable come when the builder returns, so the fields it sets are seen there). An async load reaches progress 0.9 after one
    /// frame and waits there while allowSceneActivation is false.
    /// </summary>
    public static class SceneManager
    {
        class Pending
        {
            public string name;
            public AsyncOperation op;
        }

        static readonly Dictionary<string, Action> builders_ = new Dictionary<string, Action>();
        static readonly List<Pending> pending_ = new List<Pending>();
        static string active_;

        /// <summary>Host side: what loading the scene of this name builds.</summary>
        public static void RegisterBuilder(string sceneName, Action build)
        {
            builders_[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active_);
        }

        public static void LoadScene(string sceneName)
        {
            if (Check(sceneName))
            {
                pending_.Add(new Pending { name = sceneName });
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Check(sceneName))
            {
                return null;
            }
            var op = new AsyncOperation();
            pending_.Add(new Pending { name = sceneName, op = op });
            return op;
        }

        static bool Check(string sceneName)
        {
            if (sceneName != null && builders_.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        // Called by PlayerLoop at the start of each frame; loads go one at a time, in order.
        internal static void ProcessPending()
        {
            while (pending_.Count > 0)
            {
                var p = pending_[0];
                if (p.op != null)
                {
                    if (p.op.progress < 0.9f)
                    {
                        p.op.progress = 0.9f;
                        return;
                    }
                    if (!p.op.allowSceneActivation)
                    {
                        return;
                    }
                }
                pending_.RemoveAt(0);
                Load(p.name);
                if (p.op != null)
                {
                    p.op.Complete();
                }
            }
        }

        static void Load(string name)
        {
            foreach (var go in GetActiveScene().GetRootGameObjects())
            {
                if (!go.isAsset_)
                {
                    PlayerLoop.DestroyNow(go);
                }
            }
            active_ = name;
            try
            {
                PlayerLoop.Build(builders_[name]);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            pending_.Clear();
            active_ = null;
        }
    }
}
