using System;
using DG.Tweening;
using UnityEngine;

public static class TweenEx
{
    /// <summary>
    /// Kills the tween if it is there and still active; null and finished tweens are skipped.
    /// </summary>
    public static void KillIfExists(this Tween tween)
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill();
        }
    }

    /// <summary>
    /// KillIfExists for each tween given.
    /// </summary>
    public static void KillIfExists(params Tween[] tweens)
    {
        for (int i = 0; i < tweens.Length; ++i)
        {
            KillIfExists(tweens[i]);
        }
    }

    /// <summary>
    /// Counts from one number to another, calling setter with each whole number on the way. It
    /// runs at speed numbers a second, but takes at least minDuration and at most maxDuration
    /// seconds.
    /// </summary>
    public static Tweener CountNumber(Action<int> setter, int from, int to, float speed, float minDuration, float maxDuration)
    {
        float duration = speed > 0f ? Mathf.Abs(to - from) / speed : maxDuration;
        duration = Mathf.Clamp(duration, minDuration, maxDuration);

        float current = from;
        int last = from;
        return DOTween.To(() => current, x =>
        {
            current = x;
            int number = Mathf.RoundToInt(x);
            if (number != last)
            {
                last = number;
                setter(number);
            }
        }, to, duration);
    }
}
