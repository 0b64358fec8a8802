using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPromise
{
    /// <summary>
    /// A result that comes later. A promise is lazy: its work starts only when it is run (Run,
    /// RunAsCoroutine) or when a promise made from it is run, and then only once. Resolution passes
    /// down a chain through Then, a rejection skips the Then steps up to the next Catch, and
    /// Finally runs on both. Any object can be a rejection reason (an exception, a message).
    /// </summary>
    public sealed class Promise<T> : IPromiseLink
    {
        private enum State
        {
            Pending,
            Resolved,
            Rejected,
        }

        private readonly Action<Action<T>, Action<object>> executor_;
        private IPromiseLink upstream_;
        private bool started_;
        private State state_ = State.Pending;
        private T value_;
        private object reason_;
        private List<Action> onSettled_ = new List<Action>();

        /// <summary>
        /// The executor gets resolve and reject; only the first of them counts, and an exception
        /// thrown by the executor rejects the promise.
        /// </summary>
        public Promise(Action<Action<T>, Action<object>> executor)
        {
            executor_ = executor;
        }

        internal static Promise<T> Resolved(T value)
        {
            var promise = new Promise<T>(null);
            promise.Settle(State.Resolved, value, null);
            return promise;
        }

        internal static Promise<T> Rejected(object reason)
        {
            var promise = new Promise<T>(null);
            promise.Settle(State.Rejected, default(T), reason);
            return promise;
        }

        bool IPromiseLink.IsPending
        {
            get { return state_ == State.Pending; }
        }

        IPromiseLink IPromiseLink.Upstream
        {
            get { return upstream_; }
        }

        void IPromiseLink.Reject(object reason)
        {
            Settle(State.Rejected, default(T), reason);
        }

        public Promise<U> Then<U>(Func<T, U> onResolved)
        {
            return Derive<U>((resolve, reject) => resolve(onResolved(value_)), PassRejection<U>);
        }

        /// <summary>
        /// The promise that onResolved returns is run in turn, and its result is the result.
        /// </summary>
        public Promise<U> Then<U>(Func<T, Promise<U>> onResolved)
        {
            return Derive<U>((resolve, reject) =>
            {
                var next = onResolved(value_);
                if (next == null)
                {
                    resolve(default(U));
                    return;
                }
                next.Forward(resolve, reject);
            }, PassRejection<U>);
        }

        public Promise<T> Then(Action<T> onResolved)
        {
            return Derive<T>((resolve, reject) =>
            {
                onResolved(value_);
                resolve(value_);
            }, PassRejection<T>);
        }

        public Promise<T> Then(Action onResolved)
        {
            return Derive<T>((resolve, reject) =>
            {
                onResolved();
                resolve(value_);
            }, PassRejection<T>);
        }

        /// <summary>
        /// A rejection is handled by onRejected, and the promise it returns is run in turn and
        /// gives the result; when it returns null, the result is default(T).
        /// </summary>
        public Promise<T> Catch(Func<object, Promise<T>> onRejected)
        {
            return Derive<T>(PassResolution, (resolve, reject) =>
            {
                var next = onRejected(reason_);
                if (next == null)
                {
                    resolve(default(T));
                    return;
                }
                next.Forward(resolve, reject);
            });
        }

        /// <summary>
        /// A rejection is handled by onRejected and then resolves with default(T).
        /// </summary>
        public Promise<T> Catch(Action<object> onRejected)
        {
            return Derive<T>(PassResolution, (resolve, reject) =>
            {
                onRejected(reason_);
                resolve(default(T));
            });
        }

        /// <summary>
        /// action runs after resolution or rejection, which then pass on unchanged.
        /// </summary>
        public Promise<T> Finally(Action action)
        {
            return Derive<T>((resolve, reject) =>
            {
                action();
                resolve(value_);
            }, (resolve, reject) =>
            {
                action();
                reject(reason_);
            });
        }

        /// <summary>
        /// action runs when the chain starts, before this promise's own work.
        /// </summary>
        public Promise<T> Before(Action action)
        {
            var derived = new Promise<T>((resolve, reject) =>
            {
                action();
                Forward(resolve, reject);
            });
            derived.upstream_ = this;
            return derived;
        }

        /// <summary>
        /// When the chain has not settled timeoutSec (unscaled) seconds after it starts, its first
        /// pending step, counted from the start of the chain, is rejected with a TimeoutException.
        /// That rejection then passes down the chain like any other, so the Catch and Finally steps
        /// on the way run.
        /// </summary>
        public Promise<T> WithTimeout(float timeoutSec)
        {
            Promise<T> derived = null;
            derived = new Promise<T>((resolve, reject) =>
            {
                Co.WithPermanent.Delay(() => derived.TimeOut(timeoutSec), timeoutSec, true);
                Forward(resolve, reject);
            });
            derived.upstream_ = this;
            return derived;
        }

        /// <summary>
        /// Starts the chain. A rejection that reaches here is only logged as a warning.
        /// </summary>
        public void Run()
        {
            Subscribe(() =>
            {
                if (state_ == State.Rejected)
                {
                    Debug.LogWarning("Unhandled promise rejection: " + reason_);
                }
            });
        }

        /// <summary>
        /// Starts the chain; the coroutine ends once it has resolved or rejected. A rejection is
        /// swallowed, or with rethrowIfRejected thrown out of the coroutine (the reason itself when
        /// it is an exception), which ends the coroutine that waits on it.
        /// </summary>
        public IEnumerator RunAsCoroutine(bool rethrowIfRejected = false)
        {
            Subscribe(() => { });
            while (state_ == State.Pending)
            {
                yield return null;
            }

            if (rethrowIfRejected && state_ == State.Rejected)
            {
                var exception = reason_ as Exception;
                throw exception ?? new InvalidOperationException("Promise rejected: " + reason_);
            }
        }

        internal void Forward(Action<T> resolve, Action<object> reject)
        {
            Subscribe(() =>
            {
                if (state_ == State.Resolved)
                {
                    resolve(value_);
                }
                else
                {
                    reject(reason_);
                }
            });
        }

        private Promise<U> Derive<U>(Action<Action<U>, Action<object>> onResolved, Action<Action<U>, Action<object>> onRejected)
        {
            var derived = new Promise<U>((resolve, reject) =>
            {
                Subscribe(() =>
                {
                    try
                    {
                        if (state_ == State.Resolved)
                        {
                            onResolved(resolve, reject);
                        }
                        else
                        {
                            onRejected(resolve, reject);
                        }
                    }
                    catch (Exception e)
                    {
                        reject(e);
                    }
                });
            });
            derived.upstream_ = this;
            return derived;
        }

        private void PassResolution(Action<T> resolve, Action<object> reject)
        {
            resolve(value_);
        }

        private void PassRejection<U>(Action<U> resolve, Action<object> reject)
        {
            reject(reason_);
        }

        private void Subscribe(Action onSettled)
        {
            if (state_ != State.Pending)
            {
                onSettled();
                return;
            }

            onSettled_.Add(onSettled);
            Start();
        }

        private void Start()
        {
            if (started_)
            {
                return;
            }
            started_ = true;

            if (state_ != State.Pending || executor_ == null)
            {
                return;
            }

            try
            {
                executor_(value => Settle(State.Resolved, value, null), reason => Settle(State.Rejected, default(T), reason));
            }
            catch (Exception e)
            {
                Settle(State.Rejected, default(T), e);
            }
        }

        private void TimeOut(float timeoutSec)
        {
            if (state_ != State.Pending)
            {
                return;
            }

            var chain = new List<IPromiseLink>();
            for (IPromiseLink link = this; link != null; link = link.Upstream)
            {
                chain.Add(link);
            }

            var reason = new TimeoutException("The promise did not settle within " + timeoutSec + " s.");
            for (int i = chain.Count - 1; i >= 0; --i)
            {
                if (chain[i].IsPending)
                {
                    chain[i].Reject(reason);
                    return;
                }
            }
        }

        private void Settle(State state, T value, object reason)
        {
            if (state_ != State.Pending)
            {
                return;
            }

            state_ = state;
            value_ = value;
            reason_ = reason;
            // Settled promises hold no work any more.
            started_ = true;

            var callbacks = onSettled_;
            onSettled_ = null;
            for (int i = 0; i < callbacks.Count; ++i)
            {
                callbacks[i]();
            }
        }
    }
}
