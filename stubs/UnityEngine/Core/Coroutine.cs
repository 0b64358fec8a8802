// Stand-in for the Unity engine (UnityEngine.Coroutine and the yield instructions): coroutines stepped by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running_ = new List<Coroutine>();

        internal MonoBehaviour owner_;
        internal bool done_;
        readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
        object wait_;
        int resumeFrame_;
        double resumeTime_;

        Coroutine()
        {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (ReferenceEquals(owner.gameObject_, null) || !owner.gameObject_.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner_ = owner };
            c.stack_.Push(routine);
            running_.Add(c);
            c.Step();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running_.ToArray())
            {
                if (ReferenceEquals(c.owner_, owner) && match(c))
                {
                    c.done_ = true;
                }
            }
            running_.RemoveAll(c => c.done_);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            Stop(owner, c => true);
        }

        internal static void Clear()
        {
            foreach (var c in running_)
            {
                c.done_ = true;
            }
            running_.Clear();
        }

        // Runs the coroutine until its next yield.
        void Step()
        {
            while (!done_)
            {
                if (stack_.Count == 0)
                {
                    done_ = true;
                    return;
                }
                var top = stack_.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done_ = true;
                    return;
                }
                if (done_)
                {
                    return;
                }
                if (!moved)
                {
                    stack_.Pop();
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    // A nested routine (or a CustomYieldInstruction) runs inside this one.
                    stack_.Push(nested);
                    continue;
                }
                wait_ = y;
                resumeFrame_ = PlayerLoop.frame_ + 1;
                if (y is WaitForEndOfFrame)
                {
                    resumeFrame_ = PlayerLoop.insideFrame_ ? PlayerLoop.frame_ : PlayerLoop.frame_ + 1;
                }
                var ws = y as WaitForSeconds;
                if (ws != null)
                {
                    resumeTime_ = Time.timeAsDouble + ws.seconds_;
                }
                return;
            }
        }

        bool IsReady(bool endOfFrame)
        {
            if (PlayerLoop.frame_ < resumeFrame_)
            {
                return false;
            }
            if (wait_ is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait_ is WaitForSeconds)
            {
                return Time.timeAsDouble + 1e-6 >= resumeTime_;
            }
            var c = wait_ as Coroutine;
            if (c != null)
            {
                return c.done_;
            }
            var op = wait_ as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        internal static void RunPhase(bool endOfFrame)
        {
            foreach (var c in running_.ToArray())
            {
                if (c.done_)
                {
                    continue;
                }
                if (!Object.IsAlive(c.owner_) || !c.owner_.gameObject_.activeInHierarchy)
                {
                    c.done_ = true;
                    continue;
                }
                if (c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
            running_.RemoveAll(c => c.done_);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds_;

        public WaitForSeconds(float seconds)
        {
            seconds_ = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until_ = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until_ < 0)
                {
                    // The end time is counted on Time.unscaledTime_, the loop's frame clock. Unity
                    // counts it on the wall clock (Time.realtimeSinceStartup).
                    until_ = Time.unscaledTime_ + waitTime;
                }
                if (Time.unscaledTime_ + 1e-6 < until_)
                {
                    return true;
                }
                until_ = -1;
                return false;
            }
        }

        public override void Reset()
        {
            until_ = -1;
        }
    }

    /// <summary>An operation that finishes over frames (scene loads); yield it in a coroutine to wait for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool isDone_;

        public bool isDone
        {
            get { return isDone_; }
        }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (isDone_)
            {
                return;
            }
            progress = 1f;
            isDone_ = true;
            var c = completed;
            if (c != null)
            {
                try
                {
                    c(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
