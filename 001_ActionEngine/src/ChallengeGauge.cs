/*
 * Draws a count as text plus a horizontal bar whose width is a fraction of the width the bar had
 * at Awake. An update can be animated through an action instance that is reused and killed on each
 * update.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

public sealed class ChallengeGauge : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private RectTransform bar;
    [SerializeField]
    private Image iconImg;

    private float barFullWidth_;

    private readonly ActionInstance barActionInstance_ = new ActionInstance();

    private void Awake()
    {
        barFullWidth_ = bar.sizeDelta.x;
    }

    public void SetIcon(Sprite icon)
    {
        iconImg.sprite = icon;
        iconImg.SetNativeSize();
    }

    public void SetGauge(int current, int total, bool tween)
    {
        // A total of 0 or less shows a full bar; otherwise the ratio is clamped, so 3 of 4 with a
        // 200-wide bar gives 150, and 5 of 4 gives 200.
        var ratio = total <= 0 ? 1 : Mathf.Clamp01(1.0f * current / total);
        var value = ratio * barFullWidth_;
        text.text = string.Format("{0}/{1}", current, total);

        barActionInstance_.Kill();

        if (tween)
        {
            var action = bar.AESizeDeltaX(value, 0.25f);
            AE.PlayUnscaled(action, barActionInstance_);
        }
        else
        {
            bar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value);
        }
    }
}
