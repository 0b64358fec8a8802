// Stand-in for the Unity engine UI (UnityEngine.UI.CanvasUpdateRegistry, ICanvasElement, CanvasUpdate): the per-frame layout and graphic rebuild queue.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        /// <summary>
        /// Has no LatePreRender member, unlike Unity where it is 4; the graphic loop in
        /// PerformUpdate still calls Rebuild with that unnamed value 4.
        /// </summary>
        MaxUpdateValue = 5,
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);

        Transform transform { get; }

        void LayoutComplete();

        void GraphicUpdateComplete();

        bool IsDestroyed();
    }

    /// <summary>
    /// Elements queue themselves for a layout or graphic rebuild; the queue runs once a frame after
    /// LateUpdate (PlayerLoop.LateUpdating), where Unity rebuilds canvases before rendering: layouts
    /// first (outermost first), then graphics. While preventUpdate is set nothing is rebuilt and the
    /// queue waits for the next frame.
    /// </summary>
    public sealed class CanvasUpdateRegistry
    {
        static CanvasUpdateRegistry instance_;

        readonly List<ICanvasElement> layoutQueue_ = new List<ICanvasElement>();
        readonly List<ICanvasElement> graphicQueue_ = new List<ICanvasElement>();
        bool performingLayout_;
        bool performingGraphics_;

        /// <summary>While true the frame's canvas update is skipped (set around off-screen camera renders).</summary>
        public static bool preventUpdate;

        CanvasUpdateRegistry()
        {
            PlayerLoop.LateUpdating += () => PerformUpdate();
        }

        public static CanvasUpdateRegistry instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new CanvasUpdateRegistry();
                }
                return instance_;
            }
        }

        /// <summary>
        /// Accepts elements even while the layout loop runs, unlike Unity, which logs an error and
        /// refuses them; here such late additions are picked up by the next of at most 8 passes.
        /// </summary>
        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            var q = instance.layoutQueue_;
            if (element == null || q.Contains(element))
            {
                return false;
            }
            q.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            TryRegisterCanvasElementForGraphicRebuild(element);
        }

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (instance.performingGraphics_)
            {
                Debug.LogError(string.Format("Trying to add {0} for graphic rebuild while we are already inside a graphic rebuild loop. This is not supported.", element));
                return false;
            }
            var q = instance.graphicQueue_;
            if (element == null || q.Contains(element))
            {
                return false;
            }
            q.Add(element);
            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            instance.layoutQueue_.Remove(element);
            instance.graphicQueue_.Remove(element);
        }

        internal void PerformUpdate()
        {
            if (preventUpdate || performingLayout_ || performingGraphics_)
            {
                return;
            }

            LayoutGroup.CheckChildrenOfAll();

            performingLayout_ = true;
            try
            {
                // Rebuilding may queue more layouts (a layout that changes a parent's size); run until settled.
                for (int pass = 0; pass < 8 && layoutQueue_.Count > 0; pass++)
                {
                    var layouts = Drain(layoutQueue_);
                    layouts.Sort((a, b) => Depth(a).CompareTo(Depth(b)));
                    for (var u = CanvasUpdate.Prelayout; u <= CanvasUpdate.PostLayout; u++)
                    {
                        foreach (var e in layouts)
                        {
                            Run(e, u);
                        }
                    }
                    foreach (var e in layouts)
                    {
                        if (!e.IsDestroyed())
                        {
                            e.LayoutComplete();
                        }
                    }
                }
            }
            finally
            {
                performingLayout_ = false;
            }

            // Unity culls clipped elements through ClipperRegistry between the layout and graphic
            // rebuilds; this stub does no culling.
            performingGraphics_ = true;
            try
            {
                var graphics = Drain(graphicQueue_);
                for (var u = CanvasUpdate.PreRender; u < CanvasUpdate.MaxUpdateValue; u++)
                {
                    foreach (var e in graphics)
                    {
                        Run(e, u);
                    }
                }
                foreach (var e in graphics)
                {
                    if (!e.IsDestroyed())
                    {
                        e.GraphicUpdateComplete();
                    }
                }
            }
            finally
            {
                performingGraphics_ = false;
            }
        }

        static List<ICanvasElement> Drain(List<ICanvasElement> queue)
        {
            var items = new List<ICanvasElement>();
            foreach (var e in queue)
            {
                if (!e.IsDestroyed())
                {
                    items.Add(e);
                }
            }
            queue.Clear();
            return items;
        }

        static void Run(ICanvasElement e, CanvasUpdate u)
        {
            if (e.IsDestroyed())
            {
                return;
            }
            try
            {
                e.Rebuild(u);
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        static int Depth(ICanvasElement e)
        {
            int depth = 0;
            for (var t = e.transform; t != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }
    }
}
