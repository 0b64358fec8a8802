/*
 * Pops up a speech balloon that shows a named sprite for a set time. ShowInSeconds activates it,
 * picks the sprite and starts a coroutine that scales the balloon in after a delay and scales it
 * out after the display time. Once the 0.35-second scale-out has run, the coroutine deactivates
 * it. A new call stops the earlier coroutine, so only the latest timing applies.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SpeechBalloon : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer imageRenderer;
    [SerializeField]
    private BalloonImage[] balloonImages;

    [System.Serializable]
    private struct BalloonImage
    {
        public string name;
        public Sprite sprite;
    }

    private DG.Tweening.Tweener tweener_;
    private Coroutine oldInst_;

    private void Awake()
    {
        SetVisible(false, false);
        gameObject.SetActive(false);
    }

    public void SetVisible(bool visible, bool useTween = true)
    {
        var scale = visible ? Vector3.one : Vector3.zero;

        TweenEx.KillIfExists(tweener_);
        if (!useTween)
        {
            transform.localScale = scale;
            return;
        }

        // OutBack overshoots when growing and InBack pulls back before shrinking, both with an
        // overshoot of 1.5.
        var ease = visible ? DG.Tweening.Ease.OutBack : DG.Tweening.Ease.InBack;
        tweener_ = transform.DOScale(scale, 0.35f).SetEase(ease).OnKill(() => { tweener_ = null; });
        tweener_.easeOvershootOrAmplitude = 1.5f;
    }

    public void SetImage(string name)
    {
        // The first entry with a matching name wins; if no name matches, the current sprite stays.
        foreach (var i in balloonImages)
        {
            if (i.name == name)
            {
                imageRenderer.sprite = i.sprite;
                break;
            }
        }
    }

    public void ShowInSeconds(
        int direction, string imageName, float delay, float seconds)
    {
        // direction is not used.
        if (oldInst_ != null)
        {
            StopCoroutine(oldInst_);
            oldInst_ = null;
        }

        gameObject.SetActive(true);
        SetImage(imageName);
        imageRenderer.gameObject.SetActive(true);

        oldInst_ = StartCoroutine(_DoShowInSeconds(delay, seconds));
    }

    private IEnumerator _DoShowInSeconds(float delay, float seconds)
    {
        yield return new WaitForSeconds(delay);

        SetVisible(true);

        yield return new WaitForSeconds(seconds);

        SetVisible(false);

        // Matches the 0.35-second scale tween, so the object is deactivated only after it has
        // shrunk.
        yield return new WaitForSeconds(0.35f);
        gameObject.SetActive(false);
    }
}
