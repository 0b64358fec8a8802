/*
 * Acts as a scene singleton for a full-screen white overlay that starts inactive. It can run a
 * named splash action with callbacks, or fade the image in and out directly. All fades are tagged
 * with this object's id, so starting one cancels any fade still running.
 */
using ActionEngine;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class WhiteBoard : MonoBehaviour
{
    private static WhiteBoard instance_;

    public static WhiteBoard instance
    {
        get
        {
            return instance_;
        }
    }

    private void Awake()
    {
        instance_ = this;

        image_ = this.GetComponent<Image>();
        // Hidden at startup. FadeIn turns it on again and FadeOut turns it off when its fade ends.
        this.gameObject.SetActive(false);
    }

    public ActionConverter makeSplashAction(System.Action onFadeOut, System.Action onFadeOutBackward, float fadeout_dur = 0.1f, float fadein_dur = 0.05f)
    {
        MultiOrderedDictionary aam = ActionManager.Get("action_splash_whiteboard");
        return ActionConverter.load(aam, new System.Collections.Generic.Dictionary<string, object>() {
            { "self", this.gameObject },
            { "onFadeOut", onFadeOut },
            { "onFadeOutBackward", onFadeOutBackward },
            { "$fadeout_dur", fadeout_dur },
            { "$fadein_dur", fadein_dur },
        }).SetUnscaled();
    }

    public void FadeIn(float duration = 0.05f, float alpha = 1.0f)
    {
        this.gameObject.SetActive(true);
        // Killing the tagged tween first stops an earlier FadeOut's OnComplete from hiding the
        // board after this fade starts.
        DOTween.Kill(this);
        image_.DOFade(alpha, duration).SetId(this);
    }

    public void FadeOut(float duration = 0.1f, float alpha = 0.0f)
    {
        // Killing the earlier fade makes this fade start from the image's current alpha.
        DOTween.Kill(this);
        image_.DOFade(alpha, duration).SetId(this).OnComplete(() =>
        {
            this.gameObject.SetActive(false);
        });
    }

    private Image image_;
}
