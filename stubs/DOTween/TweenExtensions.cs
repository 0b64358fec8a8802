// Stand-in for DOTween (DG.Tweening): TweenExtensions, controlling a tween (play, pause, goto, complete, kill), its state and WaitForCompletion.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.DoPlay();
            }
            return t;
        }

        /// <summary>Starts the tween now, as Play does: it moves from this frame's tween update on.</summary>
        public static T PlayImmediately<T>(this T t) where T : Tween
        {
            return Play(t);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.DoPause();
            }
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.active)
            {
                return;
            }
            t.isBackwards = false;
            t.DoPlay();
        }

        /// <summary>Plays back towards the start, where it stops (without completing).</summary>
        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active)
            {
                return;
            }
            t.isBackwards = true;
            t.DoPlay();
        }

        /// <summary>Jumps to a time (delay excluded, loops included) and pauses there.</summary>
        public static void Goto(this Tween t, float to)
        {
            if (t != null)
            {
                t.DoGoto(to);
            }
        }

        /// <summary>Jumps to the end; sequence callbacks on the way fire only with withCallbacks. Endless loops
        /// can't complete.</summary>
        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null)
            {
                t.DoComplete(withCallbacks);
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }

        /// <summary>Length in seconds, delay excluded; with loops, all of them (Infinity for endless loops).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
            {
                return 0f;
            }
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>False once the tween has been killed.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>For a coroutine: yield it to wait until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        // A YieldInstruction that the stand-in's coroutines step as a nested routine, one frame at a time.
        sealed class WaitForTween : YieldInstruction, IEnumerator
        {
            readonly Tween tween_;

            internal WaitForTween(Tween tween)
            {
                tween_ = tween;
            }

            public object Current
            {
                get { return null; }
            }

            public bool MoveNext()
            {
                return tween_ != null && tween_.active && !tween_.isComplete;
            }

            public void Reset()
            {
            }
        }
    }
}
