/*
 * Fades a tinted grid marker in and out with DOTween on its ColorMultiplier. It keeps at most one
 * fade tween, so a new Show or Hide replaces the running one.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(ColorMultiplier))]
public class JumpGrid : MonoBehaviour
{
    private ColorMultiplier color_;
    private Tween tween_;

    private void Awake()
    {
        color_ = GetComponent<ColorMultiplier>();
        // It starts transparent, so it stays invisible until Show.
        color_.Alpha = 0;
    }

    public void SetRGB(Color color)
    {
        // Only RGB is copied, and alpha is left to the fade tweens.
        var newColor = color_.color;
        newColor.r = color.r;
        newColor.g = color.g;
        newColor.b = color.b;
        color_.color = newColor;
    }

    public void Show(float alpha = 1)
    {
        TweenEx.KillIfExists(tween_);
        tween_ = color_.DOFade(alpha, 0.5f)
            .OnKill(() => tween_ = null);
    }

    public void Hide(System.Action onComplete = null)
    {
        TweenEx.KillIfExists(tween_);
        tween_ = color_.DOFade(0, 0.5f)
            .OnKill(() => tween_ = null)
            .OnComplete(() =>
            {
                if (onComplete != null)
                    onComplete();
            });
    }
}
