/*
 * Shows and hides an arrow that bobs up and down. Awake caches the transform and ColorMultiplier,
 * so it must run before SetPosition, Show or Hide. Show activates the object, fades it to white
 * and starts an endless bob on viewPivot. Hide fades to transparent and then calls HideNow, which
 * stops the bob and deactivates the object. Each tween clears its own field when killed, so
 * KillIfExists only sees tweens that are still live.
 */
using UnityEngine;
using DG.Tweening;

public class DirectionArrow : MonoBehaviour
{
    public enum ArrowType
    {
        ACTIVE, INACTIVE
    }

    [SerializeField] public Transform viewPivot;
    [SerializeField] GameObject activeArrow, inactiveArrow;

    ColorMultiplier color_;

    public void SetArrowType(ArrowType type)
    {
        // Exactly one of the two child objects is active at a time.
        bool active = (type == ArrowType.ACTIVE);
        activeArrow.SetActive(active);
        inactiveArrow.SetActive(!active);
    }

    Transform cTransform_;

    void Awake()
    {
        cTransform_ = transform;
        color_ = GetComponent<ColorMultiplier> ();
    }

    public void SetPosition(Vector3 pos)
    {
        cTransform_.position = pos;
    }

    Tweener colorTweener_, tweener_;

    public void Show ()
    {
        gameObject.SetActive (true);
        viewPivot.localPosition = new Vector3 (0f, -0.2f, 0f);

        // Both tweens are killed first. This keeps a repeated Show from stacking a second loop,
        // and stops a pending Hide fade whose OnComplete would otherwise deactivate the arrow.
        TweenEx.KillIfExists (tweener_, colorTweener_);

        colorTweener_ = color_
            .DOColor (Color.white, 0.25f)
            .OnKill(() => colorTweener_ = null);

        tweener_ = viewPivot
            .DOLocalMove (new Vector3 (0f, 0.15f, 0f), 0.5f)
            .SetLoops (-1, LoopType.Yoyo)
            .OnKill(() => tweener_ = null);
    }

    public void Hide ()
    {
        TweenEx.KillIfExists (colorTweener_);

        colorTweener_ = color_
            .DOColor (ColorUtil.transparent, 0.25f)
            .OnComplete (() => HideNow())
            .OnKill(() => colorTweener_ = null);
    }

    public void HideNow()
    {
        TweenEx.KillIfExists (tweener_);
        
        gameObject.SetActive(false);
    }
}
