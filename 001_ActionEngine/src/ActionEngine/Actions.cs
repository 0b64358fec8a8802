/*
 * Defines the built-in action kinds the engine runs: composites that drive child actions in order
 * or together, a delay, an instant callback, a wait on a Unity coroutine, and property tweens and
 * shakes. Each overrides ActionBase's hooks. OnBegin resets per-run state. Tick advances by dt and
 * reports through rest how much of dt it did not need, so a parent can pass that time on. OnFinish
 * jumps to the end state, with wasStarted telling whether OnBegin already ran. Composites forward
 * Rewind, Kill and Release to their children and check IsKilled after every child call, since the
 * parent may be killed while a child runs.
 */
namespace ActionEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// An action made of child actions.
    /// </summary>
    internal abstract class CompositeAction : ActionBase
    {
        /// <summary>
        /// AddAction drops null children, so every entry is non-null; it returns this for chaining.
        /// </summary>
        protected readonly List<ActionBase> children_ = new List<ActionBase>();

        public override ActionBase AddAction(ActionBase action)
        {
            if (action != null) {
                children_.Add(action);
            }
            return this;
        }

        public override ActionBase SetCapacity(int capacity)
        {
            if (children_.Capacity < capacity) {
                children_.Capacity = capacity;
            }
            return this;
        }

        /// <summary>
        /// Rewinds the children too, so a repeated or replayed composite restarts each of them from
        /// its beginning.
        /// </summary>
        internal override void Rewind()
        {
            base.Rewind();
            for (int i = 0; i < children_.Count; ++i) {
                children_[i].Rewind();
            }
        }

        protected override void OnKill()
        {
            for (int i = 0; i < children_.Count; ++i) {
                children_[i].Kill();
            }
        }

        /// <summary>
        /// Releases each child and then empties the list, so a released composite holds no
        /// children.
        /// </summary>
        protected override void OnRelease()
        {
            for (int i = 0; i < children_.Count; ++i) {
                children_[i].Release();
            }
            children_.Clear();
        }
    }

    /// <summary>
    /// Runs its children one after another, loops_ times (forever when negative). Time a child does
    /// not use goes on to the next one in the same frame.
    /// </summary>
    internal sealed class SequenceAction : CompositeAction
    {
        /// <summary>
        /// index_ is the child now running; pass_ counts passes completed since OnBegin.
        /// </summary>
        int index_;
        int pass_;

        protected override void OnBegin()
        {
            index_ = 0;
            pass_ = 0;
        }

        protected override bool Tick(float dt, out float rest)
        {
            // Each outer iteration is one pass, and time a finished child leaves over feeds the
            // next: children of 0.2 s and 0.3 s given dt 0.6 both end this frame with 0.1 left.
            while (true) {
                float passStartDt = dt;
                // True only when the pass starts at the first child in this frame, so a pass
                // resumed partway is never taken for an instant one.
                bool passStarted = index_ == 0;
                while (index_ < children_.Count) {
                    float left;
                    bool done = children_[index_].Update(dt, out left);
                    // A child still running uses up the frame, and a kill during its Update stops
                    // the sequence at once.
                    if (IsKilled || !done) {
                        rest = 0f;
                        return false;
                    }
                    dt = left;
                    ++index_;
                }

                ++pass_;
                // The count is checked after the pass, so loops_ 0 still runs once; with loops_ 3
                // the third pass ends it and hands the unused dt up.
                if (loops_ >= 0 && pass_ >= loops_) {
                    rest = dt;
                    return true;
                }

                index_ = 0;
                for (int i = 0; i < children_.Count; ++i) {
                    children_[i].Rewind();
                }

                // A pass that took no time runs once a frame, so an endless repeat of instant
                // steps does not spin.
                if (passStarted && dt >= passStartDt) {
                    rest = 0f;
                    return false;
                }
            }
        }

        /// <summary>
        /// Jumps the remaining children to their ends in order from the current one; if the
        /// sequence never started, all of them from the first.
        /// </summary>
        protected override void OnFinish(bool wasStarted)
        {
            if (!wasStarted) {
                index_ = 0;
            }
            for (; index_ < children_.Count; ++index_) {
                children_[index_].Finish();
                if (IsKilled) {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Runs its children together; it ends when the longest one ends.
    /// </summary>
    internal sealed class ParallelAction : CompositeAction
    {
        /// <summary>
        /// Every unfinished child gets the same dt. When all are done, the rest returned is the
        /// smallest leftover among those that ended this frame: with dt 0.5, children ending with
        /// 0.1 and 0.3 left give 0.1. If all had finished earlier, or there are none, all of dt is
        /// returned.
        /// </summary>
        protected override bool Tick(float dt, out float rest)
        {
            bool allDone = true;
            float minRest = dt;
            for (int i = 0; i < children_.Count; ++i) {
                var child = children_[i];
                if (child.IsFinished) {
                    continue;
                }
                float left;
                if (child.Update(dt, out left)) {
                    if (left < minRest) {
                        minRest = left;
                    }
                }
                else {
                    allDone = false;
                }
                if (IsKilled) {
                    rest = 0f;
                    return false;
                }
            }
            rest = allDone ? minRest : 0f;
            return allDone;
        }

        /// <summary>
        /// Finishes every child in list order, stopping if the action is killed meanwhile.
        /// </summary>
        protected override void OnFinish(bool wasStarted)
        {
            for (int i = 0; i < children_.Count; ++i) {
                children_[i].Finish();
                if (IsKilled) {
                    return;
                }
            }
        }
    }

    internal sealed class DelayAction : ActionBase
    {
        internal float duration_;
        float elapsed_;

        protected override void OnBegin()
        {
            elapsed_ = 0f;
        }

        /// <summary>
        /// The overshoot goes back as rest: duration 1 and elapsed 1.25 return 0.25; a zero
        /// duration ends on the first Tick with all of dt as rest.
        /// </summary>
        protected override bool Tick(float dt, out float rest)
        {
            elapsed_ += dt;
            if (elapsed_ >= duration_ - AE.TimeEpsilon) {
                rest = Mathf.Max(0f, elapsed_ - duration_);
                return true;
            }
            rest = 0f;
            return false;
        }

        protected override void OnFinish(bool wasStarted)
        {
        }
    }

    /// <summary>
    /// Calls its callback when reached; it takes no time. A null callback does nothing.
    /// </summary>
    internal sealed class ScriptAction : ActionBase
    {
        internal Action script_;

        /// <summary>
        /// Returns all of dt, so in a sequence the next child runs in the same frame.
        /// </summary>
        protected override bool Tick(float dt, out float rest)
        {
            rest = dt;
            if (script_ != null) {
                script_();
            }
            return true;
        }

        /// <summary>
        /// Finishing also calls the callback, so skipping to the end still runs it.
        /// </summary>
        protected override void OnFinish(bool wasStarted)
        {
            if (script_ != null) {
                script_();
            }
        }

        protected override void OnRelease()
        {
            script_ = null;
        }
    }

    /// <summary>
    /// Calls its function when reached and waits until what it returns (an IEnumerator, a Coroutine,
    /// a yield instruction) has run out, as a coroutine yielding it would. A null result does not
    /// wait.
    /// </summary>
    internal sealed class WaitCoroutineAction : ActionBase
    {
        internal Func<object> routine_;
        MonoBehaviour host_;
        Coroutine coroutine_;
        bool waited_;
        bool done_;

        /// <summary>
        /// routine_ is called once per run; anything non-null is waited on by a coroutine started
        /// on ActionRunner.Current, which must be a live MonoBehaviour at that point.
        /// </summary>
        protected override void OnBegin()
        {
            done_ = false;
            waited_ = false;
            object yielded = routine_();
            if (yielded == null) {
                done_ = true;
                return;
            }
            waited_ = true;
            host_ = ActionRunner.Current;
            coroutine_ = host_.StartCoroutine(Wait(yielded));
        }

        /// <summary>
        /// Yielding the object lets Unity decide the wait; done_ is set when Unity resumes this
        /// coroutine after it.
        /// </summary>
        IEnumerator Wait(object yielded)
        {
            yield return yielded;
            done_ = true;
            coroutine_ = null;
        }

        protected override bool Tick(float dt, out float rest)
        {
            if (!done_) {
                rest = 0f;
                return false;
            }
            // After a real wait the frame's dt is used up, since the coroutine's timing is
            // separate; an immediate null result passes all of dt on.
            rest = waited_ ? 0f : dt;
            return true;
        }

        protected override void OnFinish(bool wasStarted)
        {
            Stop();
        }

        protected override void OnKill()
        {
            Stop();
        }

        protected override void OnRelease()
        {
            Stop();
            routine_ = null;
        }

        /// <summary>
        /// Stops only while both the coroutine and its host are known, then clears them, so later
        /// calls from Finish, Kill or Release do nothing.
        /// </summary>
        void Stop()
        {
            if (coroutine_ != null && host_ != null) {
                host_.StopCoroutine(coroutine_);
            }
            coroutine_ = null;
            host_ = null;
        }
    }

    /// <summary>
    /// Interpolates a value of up to four components (a float in x, a vector, a colour) from the
    /// value it reads when it starts to its target, through its easing. Rotations (angles_) turn
    /// the short way to an absolute target; a relative target is added as it is, so 720 turns twice.
    /// </summary>
    internal sealed class TweenAction : ActionBase
    {
        internal Func<Vector4> getter_;
        internal Action<Vector4> setter_;
        internal Vector4 target_;
        internal float duration_;
        internal bool angles_;
        Vector4 from_;
        Vector4 to_;
        float elapsed_;

        /// <summary>
        /// The start value is read when the run begins, not when built, so a tween after another in
        /// a sequence starts where the first left the property; relative_ takes precedence over
        /// angles_.
        /// </summary>
        protected override void OnBegin()
        {
            elapsed_ = 0f;
            from_ = getter_();
            if (relative_) {
                to_ = from_ + target_;
            }
            else if (angles_) {
                // DeltaAngle gives the shortest signed turn: from 350 to a target of 10 is +20, so
                // x ends at 370, the same rotation; w becomes 0.
                to_ = new Vector4(
                    from_.x + Mathf.DeltaAngle(from_.x, target_.x),
                    from_.y + Mathf.DeltaAngle(from_.y, target_.y),
                    from_.z + Mathf.DeltaAngle(from_.z, target_.z),
                    0f);
            }
            else {
                to_ = target_;
            }
        }

        protected override bool Tick(float dt, out float rest)
        {
            elapsed_ += dt;
            // A zero or negative duration jumps to the target on the first Tick and passes all of
            // dt on.
            if (duration_ <= 0f) {
                Apply(1f);
                rest = dt;
                return true;
            }
            if (elapsed_ >= duration_ - AE.TimeEpsilon) {
                Apply(1f);
                rest = Mathf.Max(0f, elapsed_ - duration_);
                return true;
            }
            // Progress is elapsed over duration before easing: 0.5 s into 2 s gives 0.25.
            Apply(elapsed_ / duration_);
            rest = 0f;
            return false;
        }

        /// <summary>
        /// Never started means from_ and to_ are unset, so OnBegin computes them before the end
        /// value is applied.
        /// </summary>
        protected override void OnFinish(bool wasStarted)
        {
            if (!wasStarted) {
                OnBegin();
            }
            Apply(1f);
        }

        protected override void OnRelease()
        {
            getter_ = null;
            setter_ = null;
            angles_ = false;
        }

        /// <summary>
        /// Blends all four components with the eased weight; the setter uses the ones it needs.
        /// </summary>
        void Apply(float p)
        {
            float e = Ease(p);
            setter_(from_ + (to_ - from_) * e);
            NotifyValueUpdated();
        }
    }

    /// <summary>
    /// Shakes a position around its base: vibrato random offsets within strength over the
    /// duration, shrinking as the eased progress goes to 1; it ends back on the base.
    /// </summary>
    internal sealed class ShakeAction : ActionBase
    {
        internal Func<Vector3> getter_;
        internal Action<Vector3> setter_;
        internal Vector3 strength_;
        internal float vibrato_;
        internal float duration_;
        Vector3 base_;
        bool hasBase_;
        Vector3 offset_;
        int shakeIndex_;
        float elapsed_;

        /// <summary>
        /// A set base is kept across runs until release instead of being read in OnBegin.
        /// </summary>
        public override ActionBase SetBaseValue(Vector3 baseValue)
        {
            base_ = baseValue;
            hasBase_ = true;
            return this;
        }

        protected override void OnBegin()
        {
            elapsed_ = 0f;
            // -1 matches no slot, so the first Tick always draws an offset.
            shakeIndex_ = -1;
            if (!hasBase_) {
                base_ = getter_();
            }
        }

        protected override bool Tick(float dt, out float rest)
        {
            elapsed_ += dt;
            if (duration_ <= 0f || elapsed_ >= duration_ - AE.TimeEpsilon) {
                setter_(base_);
                NotifyValueUpdated();
                rest = duration_ <= 0f ? dt : Mathf.Max(0f, elapsed_ - duration_);
                return true;
            }
            float p = elapsed_ / duration_;
            // vibrato_ splits the duration into slots and a new random offset is drawn only on
            // entering a new slot: vibrato 10 over 1 s changes it every 0.1 s.
            int index = (int)(p * vibrato_);
            if (index != shakeIndex_) {
                shakeIndex_ = index;
                offset_ = new Vector3(
                    UnityEngine.Random.Range(-1f, 1f) * strength_.x,
                    UnityEngine.Random.Range(-1f, 1f) * strength_.y,
                    UnityEngine.Random.Range(-1f, 1f) * strength_.z);
            }
            setter_(base_ + offset_ * (1f - Ease(p)));
            NotifyValueUpdated();
            rest = 0f;
            return false;
        }

        protected override void OnFinish(bool wasStarted)
        {
            if (!wasStarted) {
                OnBegin();
            }
            setter_(base_);
            NotifyValueUpdated();
        }

        protected override void OnRelease()
        {
            getter_ = null;
            setter_ = null;
            // Clearing hasBase_ makes the next use read its base from the getter again.
            hasBase_ = false;
        }
    }
}
