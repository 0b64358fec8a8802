using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines for code that has no MonoBehaviour of its own. Co's own calls run on a runner that
/// belongs to the current scene, so they stop when that scene is unloaded; Co.WithPermanent runs
/// on a runner that is kept across scene loads.
/// </summary>
public static class Co
{
    private static Runner sceneRunner_;
    private static Runner permanentRunner_;

    public static ICoRunner WithPermanent
    {
        get
        {
            if (permanentRunner_ == null)
            {
                permanentRunner_ = Runner.Create("Co.Permanent", true);
            }
            return permanentRunner_;
        }
    }

    private static Runner SceneRunner
    {
        get
        {
            if (sceneRunner_ == null)
            {
                sceneRunner_ = Runner.Create("Co.Scene", false);
            }
            return sceneRunner_;
        }
    }

    public static Coroutine Run(IEnumerator enumerator)
    {
        return SceneRunner.Run(enumerator);
    }

    /// <summary>
    /// Calls action after delay_sec seconds of game time, or of real time when unscaled.
    /// </summary>
    public static Coroutine Delay(Action action, float delay_sec, bool unscaled = false)
    {
        return SceneRunner.Delay(action, delay_sec, unscaled);
    }

    /// <summary>
    /// A coroutine that runs while the predicate is true, ending on the first frame it is false.
    /// </summary>
    public static Coroutine WaitFor(Func<bool> predicate)
    {
        return SceneRunner.WaitFor(predicate);
    }

    public static Coroutine WaitForUnscaledSeconds(float seconds)
    {
        return SceneRunner.WaitForUnscaledSeconds(seconds);
    }

    /// <summary>
    /// Stops a coroutine that Co started; null, or one whose scene is gone, is ignored.
    /// </summary>
    public static void Stop(Coroutine coroutine)
    {
        if (coroutine == null || sceneRunner_ == null)
        {
            return;
        }
        sceneRunner_.Stop(coroutine);
    }

    private sealed class Runner : MonoBehaviour, ICoRunner
    {
        public static Runner Create(string name, bool permanent)
        {
            var go = new GameObject(name);
            if (permanent)
            {
                DontDestroyOnLoad(go);
            }
            return go.AddComponent<Runner>();
        }

        public Coroutine Run(IEnumerator enumerator)
        {
            return StartCoroutine(enumerator);
        }

        public Coroutine Delay(Action action, float delay_sec, bool unscaled)
        {
            return StartCoroutine(DelayRoutine(action, delay_sec, unscaled));
        }

        public Coroutine WaitFor(Func<bool> predicate)
        {
            return StartCoroutine(WaitForRoutine(predicate));
        }

        public Coroutine WaitForUnscaledSeconds(float seconds)
        {
            return StartCoroutine(WaitForUnscaledSecondsRoutine(seconds));
        }

        public void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        public void StopAll()
        {
            StopAllCoroutines();
        }

        private static IEnumerator DelayRoutine(Action action, float delay_sec, bool unscaled)
        {
            if (unscaled)
            {
                yield return new WaitForSecondsRealtime(delay_sec);
            }
            else
            {
                yield return new WaitForSeconds(delay_sec);
            }
            action();
        }

        private static IEnumerator WaitForRoutine(Func<bool> predicate)
        {
            while (predicate())
            {
                yield return null;
            }
        }

        private static IEnumerator WaitForUnscaledSecondsRoutine(float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
        }
    }
}
