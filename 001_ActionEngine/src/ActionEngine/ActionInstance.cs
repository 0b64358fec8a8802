namespace ActionEngine
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Handle of a playing action. One handle can be reused: playing a new action into it kills the
    /// one it ran before.
    /// </summary>
    public sealed class ActionInstance
    {
        public enum InstanceState
        {
            None,
            Running,
            Completed,
            Killed,
        }

        InstanceState state_ = InstanceState.None;
        internal ActionBase action_;
        internal ActionRunner runner_;
        UpdateType updateType_;

        public InstanceState State
        {
            get { return state_; }
        }

        /// <summary>
        /// Stops the action where it is; its later steps never run. Does nothing unless running.
        /// </summary>
        public void Kill()
        {
            if (state_ != InstanceState.Running) {
                return;
            }
            state_ = InstanceState.Killed;
            action_.Kill();
        }

        /// <summary>
        /// Brings the running action to its end at once (see ActionBase.Finish).
        /// </summary>
        public void Complete()
        {
            if (state_ != InstanceState.Running) {
                return;
            }
            var action = action_;
            var previous = ActionRunner.current_;
            ActionRunner.current_ = runner_;
            try {
                action.Finish();
            }
            finally {
                ActionRunner.current_ = previous;
            }
            if (state_ == InstanceState.Running && action_ == action) {
                state_ = InstanceState.Completed;
            }
        }

        /// <summary>
        /// Yield this in a coroutine to wait until the action now playing is completed or killed.
        /// </summary>
        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForAction(this, action_);
        }

        internal void Bind(ActionBase action, ActionRunner runner, UpdateType updateType)
        {
            action_ = action;
            runner_ = runner;
            updateType_ = updateType;
            state_ = InstanceState.Running;
        }

        internal void SetCompleted()
        {
            action_ = null;
            state_ = InstanceState.Completed;
        }

        internal bool IsPlaying(ActionBase action)
        {
            return state_ == InstanceState.Running && action_ == action;
        }

        internal float DeltaTime
        {
            get { return (updateType_ & UpdateType.UNSCALED) != 0 ? Time.unscaledDeltaTime : Time.deltaTime; }
        }

        /// <summary>
        /// Advances the action by dt. An exception thrown by a step is logged and kills the action.
        /// </summary>
        internal void Step(float dt)
        {
            var action = action_;
            var previous = ActionRunner.current_;
            ActionRunner.current_ = runner_;
            try {
                float rest;
                if (action.Update(dt, out rest) && state_ == InstanceState.Running && action_ == action) {
                    state_ = InstanceState.Completed;
                }
            }
            catch (Exception e) {
                Debug.LogException(e);
                if (action_ == action) {
                    Kill();
                }
            }
            finally {
                ActionRunner.current_ = previous;
            }
        }

        sealed class WaitForAction : CustomYieldInstruction
        {
            readonly ActionInstance instance_;
            readonly ActionBase action_;

            public WaitForAction(ActionInstance instance, ActionBase action)
            {
                instance_ = instance;
                action_ = action;
            }

            public override bool keepWaiting
            {
                get { return action_ != null && instance_.IsPlaying(action_); }
            }
        }
    }
}
