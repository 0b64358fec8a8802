/*
 * Drives the score display: elapsed time, a gauge bar sized by the score percentage, a cookie or
 * cube icon with its count, and three stars placed along the gauge. The time counter's EVENT
 * callback updates the time, and the score counter's EVENT_EX callback animates the gauge, count
 * and stars. Activation reads the score config, places the stars and draws the score without
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;
using DG.Tweening;
using System.Collections.Generic;

public sealed class ScoreStatus : StatusBase
{

    [SerializeField]
    private Text timeText;

    [SerializeField]
    private Text cookieCountText;
    [SerializeField]
    private RectTransform gaugeBar;
    [SerializeField]
    private Image cookieIcon;
    [SerializeField]
    private Sprite cookieIconSpr;
    [SerializeField]
    private Sprite cubeIconSpr;
    [SerializeField]
    private ScoreStatusStar[] stars;

    private PlayTimeActionCounter timeCounter_;
    private OverallScoreActionCounter scoreCounter_;
    private ScoreConfig scoreConfig_;

    private float fullGaugeWidth_;
    private float normalScale_ = 1.0f;
    private float bigScale_ = 1.0f;

    private int lastCookieCount_ = -1;
    private int lastTime_ = -1;
    private int lastStars_ = -1;

    protected override void OnInitialize()
    {
        // Runs only on the first activation, so the captured scale and gauge width stay the
        // authored values; the wave grows the icon 1.5 times, for example from 0.8 to 1.2.
        normalScale_ = cookieIcon.transform.localScale.x;
        bigScale_ = normalScale_ * 1.5f;
        fullGaugeWidth_ = gaugeBar.sizeDelta.x;
    }

    protected override void OnActivate()
    {
        timeCounter_ = GameContext.FindOrCreateActionCounter<PlayTimeActionCounter>();
        timeCounter_.Listen((int)ActionCounterCallbackKind.EVENT, UpdateTime);

        scoreCounter_ = GameContext.FindOrCreateActionCounter<OverallScoreActionCounter>();
        scoreCounter_.Listen((int)ActionCounterCallbackKind.EVENT_EX, () => UpdateScore(true));

        var dManager = Backpack.Locator.Resolve<DataManager>();
        var playRuleProvider = dManager.GetProvider<PlayRuleDataProvider>();

        scoreConfig_ = playRuleProvider.PlayRule.score_config;

        SetupCookieIcon();
        PlaceStars();
        UpdateScore(false);
    }

    private void SetupCookieIcon()
    {
        var icon = GameContext.LevelKind == LevelKind.CUBE_LEVEL ?
            cubeIconSpr : cookieIconSpr;
        cookieIcon.sprite = icon;
        cookieIcon.SetNativeSize();
    }

    private void PlaceStars()
    {
        // Star thresholds are scaled by MaxScoreForStar over MaxScore to give positions as
        // fractions of the gauge; for example, a ratio of 0.8 puts a threshold of 0.5 at 0.4 of
        // the width.
        var starRatio = scoreCounter_.MaxScoreForStar / scoreCounter_.MaxScore;
        stars[0].SetPosition(scoreConfig_.first_star * starRatio);
        stars[1].SetPosition(scoreConfig_.second_star * starRatio);
        stars[2].SetPosition(scoreConfig_.third_star * starRatio);
    }

    private void UpdateScore(bool tween)
    {
        UpdateGauge(tween);
        UpdateCookie(tween);
        UpdateStars(tween);
    }

    private void UpdateGauge(bool tween)
    {
        if (scoreCounter_.MaxScore < 0) { return; }

        // Percent scales the width captured at initialization, so 0.5 with a 300-wide bar gives
        // 150.
        var width = scoreCounter_.Percent * fullGaugeWidth_;
        if (tween)
        {
            gaugeBar.DOSizeDeltaX(width, 0.25f).SetEase(Ease.OutQuad).SetId(gaugeBar);
        }
        else
        {
            gaugeBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }

    private void UpdateCookie(bool tween)
    {
        var newCookieCount = scoreCounter_.CookieScore;
        // The -1 start means a first non-negative count is written; after that, an unchanged count
        // neither rewrites the text nor replays the wave.
        if (newCookieCount == lastCookieCount_) { return; }
        lastCookieCount_ = newCookieCount;

        if (tween)
        {
            ActionConverter.load(ActionManager.Get("action_icon_wave"),
                new Dictionary<string, object>()
                {
                    { "self", cookieIcon.gameObject },
                    { "$normal_val", normalScale_ },
                    { "$big_val", bigScale_ },
                })
                .SetUnscaled(true)
                .Play();
        }

        cookieCountText.text = newCookieCount.ToString();
    }

    private void UpdateTime()
    {
        // The time is truncated to whole seconds, so the text changes once per second; for
        // example, 12.3 and 12.9 both show as 12.
        var time = (int)timeCounter_.TotalTime;
        if (lastTime_ == time) { return; }
        lastTime_ = time;

        timeText.text = DateTimeUtil.FormatTime2(time);
    }

    private void UpdateStars(bool tween)
    {
        var percent = scoreCounter_.PercentForStar;
        var star = scoreConfig_.ComputeStars(percent);
        if (star == lastStars_) { return; }
        lastStars_ = star;

        if (!tween)
        {
            for (var i = 0; i < stars.Length; ++i)
            {
                // Stars below the computed count are lit, so a count of 2 lights stars[0] and
                // stars[1] and leaves stars[2] off.
                var active = i < star;
                stars[i].SetActive(active, false);
            }
        }
        else
        {
            for (var i = 0; i < stars.Length; ++i)
            {
                // Only stars whose state differs are touched, so stars that are already lit do not
                // replay their animation.
                var active = i < star;
                var state_changed = stars[i].IsActive != active;
                if (state_changed) { stars[i].SetActive(active, true); }
            }
        }
    }
}
