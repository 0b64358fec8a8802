namespace ActionEngine
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Drives the playing actions every frame. The forever runner is kept across scene loads; the
    /// scene runner goes with its scene, and the actions it was running are killed then.
    /// </summary>
    internal sealed class ActionRunner : MonoBehaviour
    {
        static ActionRunner forever_;
        static ActionRunner scene_;

        // The runner whose action is being advanced; a wait step starts its coroutine there.
        internal static ActionRunner current_;

        struct Entry
        {
            public ActionInstance instance;
            public ActionBase action;
        }

        readonly List<Entry> entries_ = new List<Entry>();

        internal static ActionRunner Current
        {
            get { return current_ != null ? current_ : Get(true); }
        }

        internal static ActionRunner Get(bool forever)
        {
            var runner = forever ? forever_ : scene_;
            if (runner != null) {
                return runner;
            }
            var go = new GameObject(forever ? "ActionEngine (forever)" : "ActionEngine (scene)");
            runner = go.AddComponent<ActionRunner>();
            if (forever) {
                DontDestroyOnLoad(go);
                forever_ = runner;
            }
            else {
                scene_ = runner;
            }
            return runner;
        }

        internal void Add(ActionInstance instance, ActionBase action)
        {
            entries_.Add(new Entry { instance = instance, action = action });
        }

        void Update()
        {
            // Actions played during this loop start with their own first step and are advanced from
            // the next frame.
            int count = entries_.Count;
            for (int i = 0; i < count; ++i) {
                var entry = entries_[i];
                if (entry.instance.IsPlaying(entry.action)) {
                    entry.instance.Step(entry.instance.DeltaTime);
                }
            }
            ReleaseEnded();
        }

        void ReleaseEnded()
        {
            int kept = 0;
            for (int i = 0; i < entries_.Count; ++i) {
                var entry = entries_[i];
                if (entry.instance.IsPlaying(entry.action)) {
                    entries_[kept++] = entry;
                    continue;
                }
                if (entry.instance.action_ == entry.action) {
                    entry.instance.action_ = null;
                }
                entry.action.Release();
            }
            entries_.RemoveRange(kept, entries_.Count - kept);
        }

        void OnDestroy()
        {
            // Forgotten first, so actions played from the kill callbacks go to a new runner.
            if (ReferenceEquals(forever_, this)) {
                forever_ = null;
            }
            if (ReferenceEquals(scene_, this)) {
                scene_ = null;
            }
            for (int i = 0; i < entries_.Count; ++i) {
                var entry = entries_[i];
                if (entry.instance.IsPlaying(entry.action)) {
                    entry.instance.Kill();
                }
            }
            ReleaseEnded();
        }
    }
}
