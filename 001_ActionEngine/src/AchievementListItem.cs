/*
 * Shows one achievement row and handles claiming its reward. SetData stores the static data and
 * the player state, then UpdateDisplay derives every sprite, text and group visibility from them.
 * A claim is written to the achievement service first. The jewel reward then flies from the row to
 * the jewel bar, and the row is redrawn once the flight ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class AchievementListItem : EvledorListItem
{
    [SerializeField] Image iconImg;
    [SerializeField] Sprite completeIconSpr;
    [SerializeField] Sprite incompleteIconSpr;
    [SerializeField] Image bgImage;
    [SerializeField] Sprite achievedBgSpr;
    [SerializeField] Sprite nonAchievedBgSpr;
    [SerializeField] Text titleText;
    [SerializeField] Text descriptionText;
    [SerializeField] Text stepsText;
    [Header("Achieved Group")]
    [SerializeField] GameObject achievedGroup;
    [SerializeField] Text dateText;
    [Header("Reward Group")]
    [SerializeField] GameObject rewardGroup;
    [SerializeField] Text rewardText;
    [SerializeField] GameObject rewardObj;
    [SerializeField] EvledorButton claimBtn;

    AchievementDataProvider achievementProvider_;
    PlayerAchievementService achievementService_;
    /// <summary>
    /// Both fields are set by SetData, and UpdateDisplay reads them without null checks, so SetData
    /// must receive a non-null state before the row is drawn.
    /// </summary>
    AchievementItemData data_;
    PlayerAchievementState state_;

    protected override void OnInitialize()
    {
        achievementProvider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<AchievementDataProvider>();
        achievementService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerAchievementService>();
        
        claimBtn.SetClickHandler(OnClaimClick);
    }

    public void SetData(AchievementItemData data, PlayerAchievementState state)
    {
        data_ = data;
        state_ = state;
        
        UpdateDisplay();
    }

    void OnClaimClick()
    {
        // Ignores the click when there is no state or the state already reads as claimed.
        if (state_ == null || state_.claimed)
        {
            return;
        }
        
        // 先保存狀態，再處理遊戲中的顯示，否則若在前導致顯示完才更新星星數，再把數字弄掉時會有視覺上的問題。
        achievementService_.ClaimAchievement(state_.idx);
        var reward = achievementProvider_.GetReward(data_.reward);
        PlayFlyingJewel(reward.jewel, () => UpdateDisplay());
    }

    void PlayFlyingJewel(int jewelCount, Action onComplete)
    {
        var topCanvas = TopCanvas.instance;
        var src = rewardObj;
        var dst = JewelBarController.instance.jewelIcon;

        // The jewel bar is given the negated reward before the flight and 0 when it ends; the
        // Finally callback runs that reset and then onComplete.
        JewelBarController.instance.FakeUpdateCount(-jewelCount, false);
        topCanvas.PlayFlyingItem(topCanvas.JewelIcon, src, dst, true, 1.5f)
            .Finally(() =>
            {
                JewelBarController.instance.FakeUpdateCount(0, true);
                onComplete();
            })
            .Run();
    }
    
    void UpdateDisplay()
    {
        int stepCount = state_.count;
        bool isAchieved = state_.achieved;
        bool isClaimed = state_.claimed;
        // A locked achievement shows a shared localized placeholder name instead of its own title,
        // while the description is always the real one.
        string title = isAchieved ? data_.LocalizedTitle : Locale.Text("achievement.locked_name");
        string description = data_.LocalizedDescription;

        titleText.text = title;
        descriptionText.text = description;
        stepsText.text = $"{stepCount}/{data_.maxSteps}";
        iconImg.sprite = isAchieved ? completeIconSpr : incompleteIconSpr;
        iconImg.SetNativeSize();
        bgImage.sprite = isAchieved ? achievedBgSpr : nonAchievedBgSpr;
        
        // Visibility follows the state. Not achieved shows the step counter, such as 3/10.
        // Achieved but unclaimed shows the reward group. Achieved and claimed shows the achieved
        // group with its date.
        stepsText.gameObject.SetActive(!isAchieved);
        achievedGroup.SetActive(isAchieved && isClaimed);
        rewardGroup.SetActive(isAchieved && !isClaimed);
        
        // 顯示日期
        if (isClaimed)
        {
            // The stored date is converted to local time and formatted with a localized format
            // string.
            var dateTime = state_.achievedDate.ToLocalTime();
            var formatString = Locale.Text("record_popup.achievement_date_format");
            dateText.text = dateTime.ToString(formatString);
        }
        // 顯示獎勵
        else if (isAchieved)
        {
            var reward = achievementProvider_.GetReward(data_.reward);
            rewardText.text = reward.jewel.ToString();
        }
    }
}
