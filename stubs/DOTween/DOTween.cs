// Stand-in for DOTween (DG.Tweening): the DOTween class (To, Sequence, Kill, KillAll) and the manager that runs root tweens each frame from PlayerLoop.Updating.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Nothing to set up: the stand-in is ready on first use (safe mode, tweeners play by
        /// themselves, sequences wait for Play).</summary>
        public static void Init()
        {
            TweenManager.EnsureHooked();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add);
        }

        /// <summary>A new empty Sequence; it starts when Play is called.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills every root tween whose id or target is targetOrId (completing it first when complete);
        /// returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
            {
                if (!t.active || t.sequenceParent != null)
                {
                    continue;
                }
                if (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
            {
                if (t.active && t.sequenceParent == null)
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    /// <summary>The live root tweens, updated once a frame on PlayerLoop.Updating (after Update and coroutines).</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens_ = new List<Tween>();
        static bool hooked_;

        internal static void EnsureHooked()
        {
            if (hooked_)
            {
                return;
            }
            hooked_ = true;
            PlayerLoop.Updating += Update;
        }

        internal static void Add(Tween t)
        {
            EnsureHooked();
            tweens_.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens_.Remove(t);
        }

        internal static Tween[] Snapshot()
        {
            return tweens_.ToArray();
        }

        // Tweens created during this pass (by a callback) first move on the next frame.
        static void Update()
        {
            if (tweens_.Count == 0)
            {
                return;
            }
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (var t in Snapshot())
            {
                if (!t.active || t.sequenceParent != null)
                {
                    continue;
                }
                try
                {
                    t.DoUpdate(t.isIndependentUpdate ? unscaled : scaled);
                }
                catch (Exception e)
                {
                    // A setter that fails (its object gone) ends the tween; the rest go on.
                    Debug.LogException(e);
                    try
                    {
                        t.KillNow();
                    }
                    catch (Exception e2)
                    {
                        Debug.LogException(e2);
                    }
                }
            }
        }
    }

    /// <summary>Interpolation and addition (for relative tweens) of the tweened value types.</summary>
    internal static class TweenMath
    {
        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static float Add(float a, float b)
        {
            return a + b;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Color Add(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }
    }
}
