// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, which really run on the Unity stand-in's frame time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or sequence. Its time runs from 0 to its full duration (one loop's duration times the loops;
    /// endless when loops is -1), after its delay. A root tween advances each frame by the frame time (scaled,
    /// or unscaled with SetUpdate(true)); a tween nested in a Sequence is driven by that Sequence only.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Overshoot of the Back eases.</summary>
        public float easeOvershootOrAmplitude = 1.70158f;

        internal object id;
        internal object target;
        internal Ease easeType;
        internal EaseFunction customEase;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal bool isRelative;

        internal TweenCallback onPlay;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        /// <summary>One loop's length in seconds.</summary>
        internal float duration;
        internal Sequence sequenceParent;
        internal bool active = true;
        internal bool isPlaying;
        internal bool isBackwards;
        internal bool isComplete;
        internal float fullPosition;
        // Rendered at least once (its start values are taken then, after the delay).
        internal bool rendered;
        internal bool delayDone;
        float elapsedDelay_;
        bool playPending_;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        internal float FullDuration
        {
            get
            {
                if (loops < 0)
                {
                    return duration > 0f ? float.PositiveInfinity : 0f;
                }
                return duration * loops;
            }
        }

        bool Endless
        {
            get { return loops < 0 && duration > 0f; }
        }

        // Loops completed at full position pos.
        int CompletedLoopsAt(float pos)
        {
            if (duration <= 0f)
            {
                return loops < 0 ? 1 : loops;
            }
            double c = Math.Floor((double)pos / duration + 1e-6);
            if (!Endless && c > loops)
            {
                c = loops;
            }
            return c > int.MaxValue ? int.MaxValue : (int)c;
        }

        bool IsLastLoop(int completed)
        {
            return !Endless && completed >= (loops < 0 ? 1 : loops);
        }

        /// <summary>Takes the start values (tweeners) when the tween is first rendered.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at local time within loop number loopIndex.</summary>
        internal abstract void RenderLoop(int loopIndex, float local, bool callbacks);

        /// <summary>Called between two loops, before the next one starts.</summary>
        internal virtual void BeginNextLoop()
        {
        }

        /// <summary>Called when the tween is moved back in time, before it is rendered at the earlier time.</summary>
        internal virtual void RewindForBackwardMove()
        {
        }

        internal virtual void OnKilled()
        {
        }

        internal virtual bool TargetGone
        {
            get { return false; }
        }

        /// <summary>
        /// Moves the tween to full position to (clamped), rendering every loop passed on the way. The tween's
        /// own OnComplete/OnUpdate fire when ownCallbacks, nested callbacks when
        /// nestedCallbacks.
        /// </summary>
        internal void GotoFull(float to, bool ownCallbacks, bool nestedCallbacks)
        {
            if (!active)
            {
                return;
            }
            float full = FullDuration;
            if (to < 0f)
            {
                to = 0f;
            }
            if (to > full)
            {
                to = full;
            }
            if (!rendered)
            {
                Startup();
            }
            float from = fullPosition;
            if (to >= from || !rendered)
            {
                int c0 = rendered ? CompletedLoopsAt(from) : 0;
                int c1 = CompletedLoopsAt(to);
                if (IsLastLoop(c1))
                {
                    // Within rounding of the end: the tween ends now.
                    to = full;
                }
                for (int c = c0; c < c1 && active; c++)
                {
                    RenderLoop(c, duration, nestedCallbacks);
                    if (!IsLastLoop(c + 1))
                    {
                        BeginNextLoop();
                    }
                }
                if (!active)
                {
                    return;
                }
                if (!IsLastLoop(c1))
                {
                    RenderLoop(c1, to - c1 * duration, nestedCallbacks);
                }
            }
            else
            {
                RewindForBackwardMove();
                int c1 = CompletedLoopsAt(to);
                if (IsLastLoop(c1))
                {
                    RenderLoop(Math.Max(c1 - 1, 0), duration, false);
                }
                else
                {
                    RenderLoop(c1, to - c1 * duration, false);
                }
            }
            if (!active)
            {
                return;
            }
            fullPosition = to;
            rendered = true;
            if (ownCallbacks)
            {
                Fire(onUpdate);
            }
            if (!Endless && to >= full)
            {
                if (!isComplete)
                {
                    isComplete = true;
                    if (ownCallbacks)
                    {
                        Fire(onComplete);
                    }
                }
            }
            else
            {
                isComplete = false;
            }
        }

        /// <summary>One frame of a root tween: the delay first, then the tween's time.</summary>
        internal void DoUpdate(float dt)
        {
            if (!active || !isPlaying)
            {
                return;
            }
            if (TargetGone)
            {
                // The target was destroyed: the tween is dropped without a word, as DOTween's safe mode does.
                KillNow();
                return;
            }
            if (!delayDone)
            {
                elapsedDelay_ += dt;
                if (elapsedDelay_ < delay)
                {
                    return;
                }
                dt = elapsedDelay_ - delay;
                delayDone = true;
            }
            if (playPending_)
            {
                playPending_ = false;
                Fire(onPlay);
                if (!active || !isPlaying)
                {
                    return;
                }
            }
            GotoFull(isBackwards ? fullPosition - dt : fullPosition + dt, true, true);
            if (!active)
            {
                return;
            }
            if (isBackwards && fullPosition <= 0f)
            {
                isPlaying = false;
            }
            else if (isComplete)
            {
                isPlaying = false;
                if (autoKill)
                {
                    KillNow();
                }
            }
        }

        internal void DoPlay()
        {
            if (!active || sequenceParent != null || isPlaying)
            {
                return;
            }
            if (isBackwards ? (rendered && fullPosition <= 0f) : isComplete)
            {
                return;
            }
            isPlaying = true;
            playPending_ = true;
        }

        internal void DoPause()
        {
            if (sequenceParent == null)
            {
                isPlaying = false;
            }
        }

        internal void DoGoto(float to)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            delayDone = true;
            GotoFull(to, true, false);
            if (!active)
            {
                return;
            }
            isPlaying = false;
            if (isComplete && autoKill)
            {
                KillNow();
            }
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || sequenceParent != null || Endless)
            {
                return;
            }
            delayDone = true;
            GotoFull(FullDuration, true, withCallbacks);
            if (!active)
            {
                return;
            }
            isPlaying = false;
            if (isComplete && autoKill)
            {
                KillNow();
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            if (complete && !Endless)
            {
                // As Complete(): the tween's own OnComplete fires, callbacks nested in a Sequence don't.
                delayDone = true;
                GotoFull(FullDuration, true, false);
            }
            KillNow();
        }

        /// <summary>Ends the tween for good: it leaves the manager, OnKill fires, nested tweens are killed too.</summary>
        internal void KillNow()
        {
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            Fire(onKill);
            OnKilled();
        }

        internal void SetAutoPlay()
        {
            isPlaying = true;
            playPending_ = true;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        internal float Evaluate(float time)
        {
            return EaseManager.Evaluate(easeType, customEase, time, duration, easeOvershootOrAmplitude);
        }
    }

    /// <summary>A tween of one value from a start to an end (a DOTween.To or a shortcut such as DOMove).</summary>
    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        internal Tweener(float duration)
        {
            this.duration = duration < 0f ? 0f : duration;
            easeType = DG.Tweening.Ease.OutQuad;
            // Tweeners play by themselves; Sequences wait for Play.
            SetAutoPlay();
        }

        /// <summary>Sets the value at eased progress e (0 = start, 1 = end).</summary>
        internal abstract void Apply(float e);

        /// <summary>Turns the tween into a FROM tween: the current value becomes the end, and the target jumps to
        /// the given value (or the current one plus it) now.</summary>
        internal abstract void MakeFrom(bool relative);

        internal override void RenderLoop(int loopIndex, float local, bool callbacks)
        {
            float t = local;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
            {
                t = duration - t;
            }
            Apply(duration > 0f ? Evaluate(t) : 1f);
        }

        internal override bool TargetGone
        {
            get
            {
                var o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }
    }

    /// <summary>A tweener of a value of type T read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter_;
        readonly DOSetter<T> setter_;
        readonly Func<T, T, float, T> lerp_;
        readonly Func<T, T, T> add_;
        readonly T endValue_;
        T start_;
        T end_;

        /// <summary>Fixes the end value once the start is known (rotations taking the short way).</summary>
        internal Func<T, T, T> adjustEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
            : base(duration)
        {
            getter_ = getter;
            setter_ = setter;
            endValue_ = endValue;
            lerp_ = lerp;
            add_ = add;
        }

        internal override void Startup()
        {
            if (isFrom)
            {
                return;
            }
            start_ = getter_();
            end_ = isRelative ? add_(start_, endValue_) : endValue_;
            if (adjustEnd != null)
            {
                end_ = adjustEnd(start_, end_);
            }
        }

        internal override void Apply(float e)
        {
            if (TargetGone)
            {
                return;
            }
            setter_(lerp_(start_, end_, e));
        }

        internal override void MakeFrom(bool relative)
        {
            T current = getter_();
            start_ = relative ? add_(current, endValue_) : endValue_;
            end_ = current;
            if (adjustEnd != null)
            {
                end_ = adjustEnd(start_, end_);
            }
            isFrom = true;
            setter_(start_);
        }
    }

    /// <summary>
    /// A timeline of tweens, intervals and callbacks. Nested tweens start at their insertion time plus their
    /// own delay; callbacks fire when the timeline passes their time going forward.
    /// </summary>
    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items_ = new List<Item>();
        // Eased local time last rendered in the current loop; -1 before the loop starts.
        float lastLocal_ = -1f;

        internal Sequence()
        {
            easeType = DG.Tweening.Ease.Linear;
        }

        internal Sequence InsertTween(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || ReferenceEquals(t, this))
            {
                UnityEngine.Debug.LogWarning("DOTween: a null, killed or already nested tween can't be added to a Sequence");
                return this;
            }
            TweenManager.Remove(t);
            t.isPlaying = false;
            t.sequenceParent = this;
            if (t.loops < 0)
            {
                // A nested tween can't loop forever; it loops as many times as can be counted.
                t.loops = int.MaxValue;
            }
            float start = atPosition + t.delay;
            t.delay = 0f;
            t.delayDone = true;
            items_.Add(new Item { start = start, tween = t });
            duration = Math.Max(duration, start + t.FullDuration);
            return this;
        }

        internal Sequence AppendTween(Tween t)
        {
            return InsertTween(duration, t);
        }

        internal Sequence AppendIntervalTime(float interval)
        {
            duration += Math.Max(interval, 0f);
            return this;
        }

        internal Sequence InsertCallbackAt(float atPosition, TweenCallback callback)
        {
            if (callback == null)
            {
                return this;
            }
            items_.Add(new Item { start = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal Sequence AppendCallbackAtEnd(TweenCallback callback)
        {
            return InsertCallbackAt(duration, callback);
        }

        internal override void Startup()
        {
        }

        internal override void RenderLoop(int loopIndex, float local, bool callbacks)
        {
            float t = local;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
            {
                t = duration - t;
            }
            if (duration > 0f && (customEase != null || easeType != DG.Tweening.Ease.Linear))
            {
                t = Evaluate(t) * duration;
            }
            RenderChildren(t, callbacks);
        }

        internal override void BeginNextLoop()
        {
            if (loopType == LoopType.Restart)
            {
                RewindChildren();
            }
        }

        internal override void RewindForBackwardMove()
        {
            RewindChildren();
        }

        // Puts every nested tween reached so far back to its start (last added first) for a new pass.
        void RewindChildren()
        {
            if (lastLocal_ > 0f)
            {
                RenderChildren(0f, false);
            }
            lastLocal_ = -1f;
        }

        void RenderChildren(float local, bool callbacks)
        {
            float last = lastLocal_;
            lastLocal_ = local;
            if (local >= last)
            {
                for (int i = 0; i < items_.Count && active; i++)
                {
                    var item = items_[i];
                    if (item.tween == null)
                    {
                        if (callbacks && item.start > last && item.start <= local)
                        {
                            Fire(item.callback);
                        }
                        continue;
                    }
                    var tw = item.tween;
                    if (local < item.start)
                    {
                        continue;
                    }
                    if (tw.rendered && last > item.start + tw.FullDuration)
                    {
                        continue;
                    }
                    tw.GotoFull(local - item.start, callbacks, callbacks);
                }
            }
            else
            {
                for (int i = items_.Count - 1; i >= 0 && active; i--)
                {
                    var tw = items_[i].tween;
                    float start = items_[i].start;
                    if (tw == null || !tw.rendered || last < start || local > start + tw.FullDuration)
                    {
                        continue;
                    }
                    tw.GotoFull(Math.Max(local - start, 0f), false, false);
                }
            }
        }

        internal override void OnKilled()
        {
            foreach (var item in items_)
            {
                if (item.tween != null)
                {
                    item.tween.KillNow();
                }
            }
        }
    }
}
