namespace ActionEngine
{
    using System;
    using UnityEngine;

    /// <summary>
    /// One node of an action tree built by AE (a tween, a delay, a script step, a sequence...).
    /// The setters return the action itself so calls chain; an action runs once it is played into
    /// an ActionInstance, and goes back to its pool when that run is over.
    /// </summary>
    public abstract class ActionBase
    {
        internal IActionPool pool_;

        protected EasingFunc easing_;
        protected bool relative_;
        protected Action onUpdateValue_;
        protected int loops_ = 1;

        Action onKill_;
        bool started_;
        bool finished_;
        bool killed_;

        // Set by AE.EnqueueAsForever: where Play(bool) runs this action.
        internal bool forever_;
        internal ActionInstance enqueuedInstance_;

        /// <summary>
        /// Only sequences, parallels and repeats hold child actions; a null child is skipped.
        /// </summary>
        public virtual ActionBase AddAction(ActionBase action)
        {
            throw new InvalidOperationException(GetType().Name + " holds no child actions");
        }

        /// <summary>
        /// Reserves room for that many child actions.
        /// </summary>
        public virtual ActionBase SetCapacity(int capacity)
        {
            return this;
        }

        /// <summary>
        /// Maps the progress of a tween or shake; null means linear.
        /// </summary>
        public ActionBase SetEasing(EasingFunc easing)
        {
            easing_ = easing;
            return this;
        }

        /// <summary>
        /// A relative tween adds its value to the one read when the tween starts.
        /// </summary>
        public ActionBase SetRelative(bool relative = true)
        {
            relative_ = relative;
            return this;
        }

        /// <summary>
        /// Called when the action is killed before it finished; a finished action does not call it.
        /// </summary>
        public ActionBase SetOnKill(Action onKill)
        {
            onKill_ = onKill;
            return this;
        }

        /// <summary>
        /// Called after each value a tween writes.
        /// </summary>
        public ActionBase SetOnUpdateValue(Action onUpdateValue)
        {
            onUpdateValue_ = onUpdateValue;
            return this;
        }

        /// <summary>
        /// How many times a sequence or repeat runs its children; a negative count repeats forever.
        /// </summary>
        public ActionBase SetLoops(int loops)
        {
            loops_ = loops;
            return this;
        }

        /// <summary>
        /// The position a shake moves around, instead of the one read when it starts.
        /// </summary>
        public virtual ActionBase SetBaseValue(Vector3 baseValue)
        {
            throw new InvalidOperationException(GetType().Name + " has no base value");
        }

        /// <summary>
        /// Plays this action into the given handle, killing what the handle ran before.
        /// </summary>
        public ActionInstance Play(ActionInstance instance)
        {
            return AE.Start(this, instance, UpdateType.NORMAL, forever_);
        }

        /// <summary>
        /// Plays this action on scaled or unscaled time.
        /// </summary>
        public ActionInstance Play(bool unscaled)
        {
            return AE.Start(this, enqueuedInstance_, unscaled ? UpdateType.UNSCALED : UpdateType.NORMAL, forever_);
        }

        internal bool IsFinished
        {
            get { return finished_; }
        }

        internal bool IsKilled
        {
            get { return killed_; }
        }

        /// <summary>
        /// Advances the action by dt seconds. Returns true once it is finished; rest is then the part
        /// of dt it did not use, which the next step of a sequence gets.
        /// </summary>
        internal bool Update(float dt, out float rest)
        {
            if (finished_ || killed_) {
                rest = dt;
                return true;
            }
            if (!started_) {
                started_ = true;
                OnBegin();
            }
            if (Tick(dt, out rest)) {
                finished_ = !killed_;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Brings the action to its end at once: tweens take their final value, script steps not
        /// reached yet are run, delays and waits are skipped, repeats end after this pass.
        /// </summary>
        internal void Finish()
        {
            if (finished_ || killed_) {
                return;
            }
            bool wasStarted = started_;
            started_ = true;
            OnFinish(wasStarted);
            finished_ = !killed_;
        }

        internal void Kill()
        {
            if (finished_ || killed_) {
                return;
            }
            killed_ = true;
            OnKill();
            if (onKill_ != null) {
                onKill_();
            }
        }

        /// <summary>
        /// Makes a finished action ready to run again, for the next pass of a repeat.
        /// </summary>
        internal virtual void Rewind()
        {
            started_ = false;
            finished_ = false;
        }

        /// <summary>
        /// Clears the action and returns it to its pool. Each action is pooled once.
        /// </summary>
        internal void Release()
        {
            var pool = pool_;
            if (pool == null) {
                return;
            }
            pool_ = null;
            OnRelease();
            easing_ = null;
            relative_ = false;
            onUpdateValue_ = null;
            loops_ = 1;
            onKill_ = null;
            started_ = false;
            finished_ = false;
            killed_ = false;
            forever_ = false;
            enqueuedInstance_ = null;
            pool.Pool(this);
        }

        protected float Ease(float p)
        {
            return easing_ != null ? easing_(p) : p;
        }

        protected void NotifyValueUpdated()
        {
            if (onUpdateValue_ != null) {
                onUpdateValue_();
            }
        }

        protected virtual void OnBegin()
        {
        }

        protected abstract bool Tick(float dt, out float rest);

        /// <summary>
        /// wasStarted is false when the action is finished before it ever ran; a tween then reads
        /// its start value first, and a wait is skipped without starting what it waits for.
        /// </summary>
        protected abstract void OnFinish(bool wasStarted);

        protected virtual void OnKill()
        {
        }

        protected virtual void OnRelease()
        {
        }
    }
}
