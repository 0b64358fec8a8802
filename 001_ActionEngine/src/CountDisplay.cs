using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small counter label, as on the skill items.
/// </summary>
public sealed class CountDisplay : MonoBehaviour
{
    /// <summary>
    /// Unscaled seconds the number takes to roll to a new count.
    /// </summary>
    private const float TweenDuration = 0.3f;

    [SerializeField]
    private Text countText;

    private int count_;
    private int shownCount_;
    private int tweenFrom_;
    private float tweenTime_ = -1.0f;

    /// <summary>
    /// With useTween the number rolls from the shown count to count. With pulse, a changed count
    /// also plays the EvledorScaleEffect on this object, if it has one.
    /// </summary>
    public void SetCount(int count, bool useTween, bool pulse)
    {
        var changed = (count != count_);
        count_ = count;

        if (useTween && isActiveAndEnabled)
        {
            tweenFrom_ = shownCount_;
            tweenTime_ = 0.0f;
        }
        else
        {
            tweenTime_ = -1.0f;
            Show(count_);
        }

        if (pulse && changed)
        {
            var effect = GetComponent<EvledorScaleEffect>();
            if (effect != null)
            {
                effect.Play(EvledorScaleEffect.EffectType.DEFAULT);
            }
        }
    }

    private void Update()
    {
        if (tweenTime_ < 0.0f)
        {
            return;
        }

        tweenTime_ += Time.unscaledDeltaTime;
        var t = Mathf.Clamp01(tweenTime_ / TweenDuration);
        Show(Mathf.RoundToInt(Mathf.Lerp(tweenFrom_, count_, t)));
        if (t >= 1.0f)
        {
            tweenTime_ = -1.0f;
        }
    }

    private void Show(int count)
    {
        shownCount_ = count;
        countText.text = count.ToString();
    }
}
