/*
 * Renders boss-mode time and health. Health is shown as current/max text plus a fill ratio on two
 * images, and low-health markers fade between alpha 0 and 1. Each tweened element keeps its
 * running tween in a field that is killed before a new tween starts. Its OnKill callback empties
 * the field once the tween is killed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BossStatusDisplay : MonoBehaviour
{
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text bossStatusText;
    [SerializeField]
    private Text playerStatusText;
    [SerializeField]
    private Image bossHealth;
    [SerializeField]
    private Image bossLowHealth;
    [SerializeField]
    private Image playerHealth;
    [SerializeField]
    private Image playerLowHealth;

    private Tween bossTween_;
    private Tween playerTween_;
    private Tween bossLowHealthTween_;
    private Tween playerLowHealthTween_;

    public void SetRemainingTime(float seconds)
    {
        timeText.text = DateTimeUtil.FormatTime3(seconds);
    }

    /// <summary>
    /// Starts at -1 so the first call differs from the ratio of any non-negative health and is
    /// drawn.
    /// </summary>
    private float lastBossAmount_ = -1.0f;

    public void SetBossHealth(int current, int max, bool useTween)
    {
        // Skips the redraw when the ratio is unchanged and leaves any running tween alone; for
        // example, 2 of 3 twice in a row does nothing the second time.
        if ((float)current / (float)max == lastBossAmount_) { return; }
        TweenEx.KillIfExists(bossTween_);
        bossTween_ = UpdateHealth(ref lastBossAmount_,
            bossStatusText, bossHealth, bossLowHealth, current, max, useTween);
        if (bossTween_ != null)
        {
            bossTween_.OnKill(() => { bossTween_ = null; });
        }
    }

    private float lastPlayerAmount_ = -1.0f;

    public void SetPlayerHealth(int current, int max, bool useTween)
    {
        if ((float)current / (float)max == lastPlayerAmount_) { return; }
        TweenEx.KillIfExists(playerTween_);
        playerTween_ = UpdateHealth(ref lastPlayerAmount_,
            playerStatusText, playerHealth, playerLowHealth, current, max, useTween);
        if (playerTween_ != null)
        {
            playerTween_.OnKill(() => { playerTween_ = null; });
        }
    }

    public void SetBossLowHealthActive(bool active, bool useTween)
    {
        // The alpha target is 1 to show the marker and 0 to hide it; the old fade is killed first
        // so two fades never run at once.
        var va = active ? 1.0f : 0.0f;

        TweenEx.KillIfExists(bossLowHealthTween_);
        if (useTween)
        {
            bossLowHealthTween_ = bossLowHealth.DOFade(va, 0.25f).OnKill(
                () => { bossLowHealthTween_ = null; });
        }
        else
        {
            bossLowHealth.SetAlpha(va);
        }
    }

    public void SetPlayerLowHealthActive(bool active, bool useTween)
    {
        var va = active ? 1.0f : 0.0f;

        TweenEx.KillIfExists(playerLowHealthTween_);
        if (useTween)
        {
            playerLowHealthTween_ = playerLowHealth.DOFade(va, 0.25f).OnKill(
                () => { playerLowHealthTween_ = null; });
        }
        else
        {
            playerLowHealth.SetAlpha(va);
        }
    }

    private Tween UpdateHealth(ref float lastAmount, Text statusText,
        Image health, Image lowHealth, int current, int max, bool useTween)
    {
        var amount = (float)current / (float)max;
        if (lastAmount == amount) { return null; }

        lastAmount = amount;

        // The text is written at once, even when the fill is tweened; for example, 2 and 3 give
        // the text 2/3.
        statusText.text = current + "/" + max;
        if (useTween)
        {
            // Both fills animate together from time 0 over 0.25 seconds, and the sequence is
            // returned so the caller can keep and later kill it. The untweened branch returns
            // null.
            var seq = DOTween.Sequence();
            seq.Insert(0.0f, health.DOFillAmount(amount, 0.25f));
            seq.Insert(0.0f, lowHealth.DOFillAmount(amount, 0.25f));
            seq.Play();

            return seq;
        }
        else
        {
            health.fillAmount = amount;
        }

        return null;
    }
}
