/*
 * Animated toast panel: Show fills the texts, marks it visible, activates it, plays a sound and
 * starts DoShow. DoShow fades and slides in, waits, fades and slides out, waits 0.5 s, calls
 * onClose, then hides.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class ToastBody : MonoBehaviour
{
    public Text titleText;
    public Text descText;
    public EvledorAnchoredPositionFlip posFlip;

    private CanvasGroup canvasGroup_;
    private bool visible_;

    void Awake()
    {
        this.canvasGroup_ = this.GetComponent<CanvasGroup>();
    }

    public bool showing => this.visible_;

    void Start()
    {
        this.posFlip.Hide(false);
        // The panel starts inactive and flipped to hidden, with no tween, until the first Show.
        this.gameObject.SetActive(false);
    }

    public void Show(string title, string description, float seconds, Action onClose)
    {
        // Set before anything else, so Toast.Update sees showing as true at once and pops nothing
        // more.
        this.visible_ = true;
        this.titleText.text = title;
        this.descText.text = description;

        this.gameObject.SetActive(true);
        SoundPlayer.Play("Toast");

        this.StartCoroutine(this.DoShow(seconds, onClose));
    }

    private IEnumerator DoShow(float seconds, Action onClose)
    {
        this.canvasGroup_.alpha = 0.0f;

        this.canvasGroup_.DOFade(1.0f, 0.25f);
        this.posFlip.Show(true);

        yield return Co.WaitForUnscaledSeconds(seconds);

        this.canvasGroup_.DOFade(0.0f, 0.25f);
        this.posFlip.Hide(true);

        // With Toast's 1.7 s, the panel stays up 2.2 unscaled seconds; onClose runs while showing
        // is still true.
        yield return Co.WaitForUnscaledSeconds(0.5f);

        if (onClose != null)
        {
            onClose();
        }

        this.visible_ = false;
        this.gameObject.SetActive(false);
    }
}
