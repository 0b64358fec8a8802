namespace ActionEngine
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Builds actions and plays them. Actions run on the frame time (scaled, or unscaled for
    /// PlayUnscaled), the first step right when played; played actions go back to their pools when
    /// they end.
    /// </summary>
    public static class AE
    {
        // Steps ending within this much of their duration end on this frame, so 60 frames of 1/60 s
        // make one second.
        internal const float TimeEpsilon = 1e-5f;

        static readonly ActionPool<SequenceAction> sequences_ = new ActionPool<SequenceAction>();
        static readonly ActionPool<ParallelAction> parallels_ = new ActionPool<ParallelAction>();
        static readonly ActionPool<DelayAction> delays_ = new ActionPool<DelayAction>();
        static readonly ActionPool<ScriptAction> scripts_ = new ActionPool<ScriptAction>();
        static readonly ActionPool<WaitCoroutineAction> waits_ = new ActionPool<WaitCoroutineAction>();
        static readonly ActionPool<TweenAction> tweens_ = new ActionPool<TweenAction>();
        static readonly ActionPool<ShakeAction> shakes_ = new ActionPool<ShakeAction>();

        public static ActionBase Sequence(params ActionBase[] actions)
        {
            return AddAll(sequences_.Get(), actions);
        }

        public static ActionBase Parallel(params ActionBase[] actions)
        {
            return AddAll(parallels_.Get(), actions);
        }

        /// <summary>
        /// A sequence that repeats forever unless SetLoops gives a count.
        /// </summary>
        public static ActionBase Repeat(params ActionBase[] actions)
        {
            return AddAll(sequences_.Get(), actions).SetLoops(-1);
        }

        public static ActionBase Delay(float duration)
        {
            var action = delays_.Get();
            action.duration_ = duration;
            return action;
        }

        public static ActionBase Script(Action script)
        {
            var action = scripts_.Get();
            action.script_ = script;
            return action;
        }

        /// <summary>
        /// Calls routine when reached and waits for what it returns to run out, as a coroutine
        /// yielding it would.
        /// </summary>
        public static ActionBase WaitCoroutine(Func<object> routine)
        {
            var action = waits_.Get();
            action.routine_ = routine;
            return action;
        }

        public static ActionBase Tween(Func<float> getter, Action<float> setter, float to, float duration)
        {
            return Tween(() => new Vector4(getter(), 0f, 0f, 0f), v => setter(v.x), new Vector4(to, 0f, 0f, 0f), duration, false);
        }

        public static ActionBase Tween(Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
        {
            return Tween(() => getter(), v => setter(v), to, duration, false);
        }

        public static ActionBase Tween(Func<Color> getter, Action<Color> setter, Color to, float duration)
        {
            return Tween(() => getter(), v => setter(v), to, duration, false);
        }

        internal static ActionBase Tween(Func<Vector4> getter, Action<Vector4> setter, Vector4 to, float duration, bool angles)
        {
            var action = tweens_.Get();
            action.getter_ = getter;
            action.setter_ = setter;
            action.target_ = to;
            action.duration_ = duration;
            action.angles_ = angles;
            return action;
        }

        internal static ActionBase Shake(Func<Vector3> getter, Action<Vector3> setter, Vector3 strength, float vibrato, float duration)
        {
            var action = shakes_.Get();
            action.getter_ = getter;
            action.setter_ = setter;
            action.strength_ = strength;
            action.vibrato_ = vibrato;
            action.duration_ = duration;
            return action;
        }

        /// <summary>
        /// Plays the action on scaled time, in the current scene: loading another scene kills it.
        /// With an instance, that handle is reused (what it ran before is killed); without, a new one
        /// is returned. A null action gives an instance that is already completed.
        /// </summary>
        public static ActionInstance Play(ActionBase action, ActionInstance instance = null)
        {
            return Start(action, instance, UpdateType.NORMAL, false);
        }

        /// <summary>
        /// Like Play, on unscaled time, so it runs while the time scale is 0.
        /// </summary>
        public static ActionInstance PlayUnscaled(ActionBase action, ActionInstance instance = null)
        {
            return Start(action, instance, UpdateType.UNSCALED, false);
        }

        /// <summary>
        /// Marks the action to run on the runner kept across scene loads, into instance (or a new
        /// handle when null); it starts with the action's Play(bool unscaled).
        /// </summary>
        public static ActionBase EnqueueAsForever(ActionBase action, ActionInstance instance)
        {
            action.forever_ = true;
            action.enqueuedInstance_ = instance;
            return action;
        }

        /// <summary>
        /// Fills every action pool with count actions, so the first plays allocate nothing.
        /// </summary>
        public static void PreallocateAll(int count)
        {
            sequences_.Preallocate(count);
            parallels_.Preallocate(count);
            delays_.Preallocate(count);
            scripts_.Preallocate(count);
            waits_.Preallocate(count);
            tweens_.Preallocate(count);
            shakes_.Preallocate(count);
        }

        /// <summary>
        /// Creates the runner kept across scene loads, if there is none yet.
        /// </summary>
        public static void PreloadForeverInstance()
        {
            ActionRunner.Get(true);
        }

        /// <summary>
        /// Creates the current scene's runner, if there is none yet.
        /// </summary>
        public static void PreloadSceneInstance()
        {
            ActionRunner.Get(false);
        }

        internal static ActionInstance Start(ActionBase action, ActionInstance instance, UpdateType updateType, bool forever)
        {
            if (instance == null) {
                instance = new ActionInstance();
            }
            instance.Kill();
            if (action == null) {
                instance.SetCompleted();
                return instance;
            }
            var runner = ActionRunner.Get(forever);
            instance.Bind(action, runner, updateType);
            runner.Add(instance, action);
            instance.Step(0f);
            return instance;
        }

        static ActionBase AddAll(ActionBase composite, ActionBase[] actions)
        {
            if (actions != null) {
                composite.SetCapacity(actions.Length);
                for (int i = 0; i < actions.Length; ++i) {
                    composite.AddAction(actions[i]);
                }
            }
            return composite;
        }
    }
}
