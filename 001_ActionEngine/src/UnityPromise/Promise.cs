using System.Collections;

namespace UnityPromise
{
    /// <summary>
    /// Makers of promises and the helpers that work on any Promise&lt;T&gt;. Like every promise,
    /// the ones made here start their work only when they are run.
    /// </summary>
    public static class Promise
    {
        public static Promise<object> Null()
        {
            return Promise<object>.Resolved(null);
        }

        public static Promise<T> Resolve<T>(T value)
        {
            return Promise<T>.Resolved(value);
        }

        public static Promise<T> Reject<T>(object reason)
        {
            return Promise<T>.Rejected(reason);
        }

        /// <summary>
        /// Runs action when started and resolves with null; an exception from it rejects.
        /// </summary>
        public static Promise<object> Action(System.Action action)
        {
            return new Promise<object>((resolve, reject) =>
            {
                action();
                resolve(null);
            });
        }

        /// <summary>
        /// Runs func when started and resolves with what it returns; an exception from it rejects.
        /// </summary>
        public static Promise<T> Func<T>(System.Func<T> func)
        {
            return new Promise<T>((resolve, reject) => resolve(func()));
        }

        /// <summary>
        /// Resolves with null the given number of seconds after it is started; unscaled seconds
        /// ignore Time.timeScale.
        /// </summary>
        public static Promise<object> Delay(float seconds, bool unscaled = false)
        {
            return new Promise<object>((resolve, reject) =>
            {
                global::Co.WithPermanent.Delay(() => resolve(null), seconds, unscaled);
            });
        }

        /// <summary>
        /// Runs the promises one after another, each only after the one before it has resolved.
        /// The first rejection rejects the whole and the rest are not run; otherwise it resolves
        /// with null.
        /// </summary>
        public static Promise<object> Sequence(params Promise<object>[] promises)
        {
            return new Promise<object>((resolve, reject) =>
            {
                System.Action<int> runFrom = null;
                runFrom = index =>
                {
                    if (index >= promises.Length)
                    {
                        resolve(null);
                        return;
                    }
                    promises[index].Forward(x => runFrom(index + 1), reject);
                };
                runFrom(0);
            });
        }

        /// <summary>
        /// Resolves with null when promise resolves; a rejection passes on.
        /// </summary>
        public static Promise<object> AsNull<T>(this Promise<T> promise)
        {
            return promise.Then(new System.Func<T, object>(x => null));
        }

        public static IEnumerator RunAsCoroutine<T>(Promise<T> promise, bool rethrowIfRejected = false)
        {
            return promise.RunAsCoroutine(rethrowIfRejected);
        }
    }
}
