using DG.Tweening;
using UnityEngine;

/// <summary>
/// DOTween shortcuts for ColorMultiplier, also found by ActionConverter's "Color" and "Fade"
/// script actions.
/// </summary>
public static class ColorMultiplierTweenExtensions
{
    /// <summary>
    /// Tweens the whole color from its value when the tween starts.
    /// </summary>
    public static Tweener DOColor(this ColorMultiplier target, Color endValue, float duration)
    {
        var from = target.color;
        var started = false;
        return DOTween.To(() => 0.0f, x =>
        {
            if (!started)
            {
                from = target.color;
                started = true;
            }

            target.color = Color.Lerp(from, endValue, x);
        }, 1.0f, duration);
    }

    /// <summary>
    /// Tweens only the alpha.
    /// </summary>
    public static Tweener DOFade(this ColorMultiplier target, float endValue, float duration)
    {
        return DOTween.To(() => target.Alpha, x => target.Alpha = x, endValue, duration);
    }
}
