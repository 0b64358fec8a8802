using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace PuppyJobQueue
{
    /// <summary>
    /// Runs slow work off the main thread and brings results back to it. Jobs run one at a time,
    /// in the order given, on one worker thread; main-thread actions are run in the order given
    /// once per frame, after Update and the coroutines. An exception in either is logged on the
    /// main thread and does not stop the queue.
    /// </summary>
    public static class JobQueue
    {
        private static readonly BlockingCollection<Action> jobs_ = new BlockingCollection<Action>();
        private static readonly ConcurrentQueue<Action> mainThreadActions_ = new ConcurrentQueue<Action>();
        private static readonly object lock_ = new object();
        private static Thread worker_;

        /// <summary>
        /// Starts the worker and hooks the main-thread actions to the frame. Calling it again is
        /// harmless.
        /// </summary>
        public static void Initialize()
        {
            lock (lock_)
            {
                if (worker_ == null)
                {
                    worker_ = new Thread(WorkLoop);
                    worker_.IsBackground = true;
                    worker_.Name = "PuppyJobQueue";
                    worker_.Start();
                }
            }

            PlayerLoop.Updating -= RunMainThreadActions;
            PlayerLoop.Updating += RunMainThreadActions;
        }

        public static void RunOnJobThread(Action job)
        {
            Initialize();
            jobs_.Add(job);
        }

        /// <summary>
        /// Safe to call from any thread; the action runs on the main thread at the end of the
        /// current frame's Update (or the next frame's, when queued after that).
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            mainThreadActions_.Enqueue(action);
        }

        private static void WorkLoop()
        {
            foreach (var job in jobs_.GetConsumingEnumerable())
            {
                try
                {
                    job();
                }
                catch (Exception e)
                {
                    RunOnMainThread(() => Debug.LogException(e));
                }
            }
        }

        private static void RunMainThreadActions()
        {
            // Actions queued while these run wait for the next frame.
            int count = mainThreadActions_.Count;
            Action action;
            for (int i = 0; i < count && mainThreadActions_.TryDequeue(out action); ++i)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
