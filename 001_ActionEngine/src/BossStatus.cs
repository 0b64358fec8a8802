/*
 * Keeps a boss-mode status display in step with two action counters from the game scene: the time
 * counter drives the remaining-time text, and the score counter drives both health bars and
 * low-health markers. Each counter's EVENT callback redraws its own part, with health redrawn
 * using tweens. Activation draws both parts once without tweens, so the display starts in the
 * current state.
 */
using UnityEngine;
using ActionEngine;

[RequireComponent(typeof(BossStatusDisplay))]
public sealed class BossStatus : StatusBase
{
    private BossTimeActionCounter timeCounter_;
    private BossScoreActionCounter scoreCounter_;
    private BossStatusDisplay display_;

    protected override void OnActivate()
    {
        display_ = GetComponent<BossStatusDisplay>();

        timeCounter_ = GameContext.FindOrCreateActionCounter<BossTimeActionCounter>();
        scoreCounter_ = GameContext.FindOrCreateActionCounter<BossScoreActionCounter>();

        timeCounter_.Listen((int)ActionCounterCallbackKind.EVENT, UpdateTime);
        scoreCounter_.Listen((int)ActionCounterCallbackKind.EVENT, () => UpdateHealth(true));

        UpdateTime();
        UpdateHealth(false);
    }

    private void UpdateTime()
    {
        var seconds = timeCounter_.RemainingTime;
        display_.SetRemainingTime(seconds);
    }

    private void UpdateHealth(bool useTween)
    {
        var bossHealth = scoreCounter_.BossHealth;
        var playerHealth = scoreCounter_.PlayerHealth;
        // A health of 1 or less turns the matching low-health marker on, and 2 or more fades it
        // out.
        display_.SetBossLowHealthActive(bossHealth <= 1, useTween);
        display_.SetPlayerLowHealthActive(playerHealth <= 1, useTween);
        // The max is the rule's MAX_HEALTH (3), so a fill of 2/3 gives fillAmount of about 0.667.
        display_.SetBossHealth(bossHealth, BossModeRule.MAX_HEALTH, useTween);
        display_.SetPlayerHealth(playerHealth, BossModeRule.MAX_HEALTH, useTween);
    }
}
