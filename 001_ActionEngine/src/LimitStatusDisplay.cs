/*
 * Displays a remaining-count text with scale and color feedback effects, one of two mode icons,
 * and a shake on demand. It also runs a looping action on the rotate icon that starts in Start and
 * can be stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ActionEngine;
using System.Collections.Generic;

public class LimitStatusDisplay : MonoBehaviour
{
    [SerializeField]
    private Text countText;

    [SerializeField]
    private EvledorScaleEffect scaleEffect;
    [SerializeField]
    private EvledorColorEffect colorEffect;

    [SerializeField]
    private GameObject rotateIcon;
    [SerializeField]
    private GameObject moveIcon;
    [SerializeField]
    private GameObject rescueIcon;

    private int oldCount_ = -1;

    private Tween tadaTween_;
    private ActionConverter rotateLimiterIconAction_;

    public void Tada()
    {
        TweenEx.KillIfExists(tadaTween_);

        // Scale and rotation are reset first, so a Tada that interrupts another one starts from
        // rest rather than from a mid-shake pose.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        tadaTween_ = transform.Tada(1.0f, new Vector3(0.0f, 0.0f, 3.0f), 0.9f, 1.1f)
            .Play()
            .OnKill(() => { tadaTween_ = null; });
    }

    private void _hideAllIcons()
    {
        rotateIcon.SetActive(false);
        moveIcon.SetActive(false);
    }

    public void SetIcon(LimitStatus.Mode mode)
    {
        _hideAllIcons();
        switch (mode)
        {
        case LimitStatus.Mode.ROTATION: rotateIcon.SetActive(true); break;
        case LimitStatus.Mode.STEP: moveIcon.SetActive(true); break;
        }
    }

    public void SetCount(int count, bool dirtyCheck = true, bool useTween = true)
    {
        // Because oldCount_ starts at -1, a first count of -1 is skipped when dirtyCheck is true;
        // passing false forces the write.
        if (dirtyCheck && oldCount_ == count) { return; }
        oldCount_ = count;

        // A negative count writes inf and returns before the feedback effects.
        if (count < 0)
        {
            countText.text = "inf";
            return;
        }
        else if (count >= 0)
        {
            countText.text = count + string.Empty;
        }
        else
        {
            countText.text = "+" + (-count);
        }

        if (useTween)
        {
            scaleEffect.Play(EvledorScaleEffect.EffectType.DEFAULT);
            colorEffect.Play(EvledorColorEffect.EffectType.BLINK);
        }
    }

    // Standard interface.

    private void Start()
    {
        // The named action is loaded with its self parameter bound to the rotate icon and is
        // played at once; the handle is kept so it can be stopped later.
        rotateLimiterIconAction_ = ActionConverter.load(ActionManager.Get("action_rotate_limiter_icon"), new Dictionary<string, object>()
        {
            { "self", rotateIcon },
        }).Play();
    }

    public void StopRotateLimiterIconAction()
    {
        // The handle is null before Start and after a stop, so repeated calls do nothing.
        if (rotateLimiterIconAction_ == null) { return; }

        rotateLimiterIconAction_.Kill();
        rotateIcon.transform.localRotation = Quaternion.identity;
        rotateLimiterIconAction_ = null;
    }
}
