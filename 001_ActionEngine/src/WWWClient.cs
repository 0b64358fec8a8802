using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs web requests as coroutines on this object, which outlives scene changes, and reports
/// each finished request.
/// </summary>
public sealed class WWWClient : MonoBehaviour
{
    /// <summary>
    /// onDone gets the finished request, whether it succeeded or not (see www.error).
    /// </summary>
    public void Send(WWW www, Action<WWW> onDone)
    {
        StartCoroutine(_Send(www, onDone));
    }

    private IEnumerator _Send(WWW www, Action<WWW> onDone)
    {
        while (!www.isDone)
        {
            yield return null;
        }

        if (onDone != null)
        {
            onDone(www);
        }
    }
}
