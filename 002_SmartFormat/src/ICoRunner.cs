/*
 * Starts, delays and stops Unity coroutines; each start method returns a Coroutine handle that
 * Stop accepts.
 */
using System;
using System.Collections;
using UnityEngine;

public interface ICoRunner {
	Coroutine Run(IEnumerator enumerator);
	Coroutine Delay(Action action, float delay_sec, bool unscaled);
	Coroutine WaitFor(Func<bool> predicate);
	Coroutine WaitForUnscaledSeconds(float seconds);
	void Stop(Coroutine coroutine);
	void StopAll();
}
