/*
 * Record popup with an achievement tab and a record tab. OnAwake sets up the service lookups, the
 * claim-badge subscription and the trophy and star totals once. Each open then refreshes the
 * achievement progress bar, selects the requested tab, reloads both lists, and redraws the profile
 * and the trophy and star counts against those totals. The badge follows the achievement service's
 * update event until the popup is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builder for the popup's options; SetActiveTab returns the prop so calls can be chained.
/// </summary>
public class RecordPopupProp : PopupProp<RecordPopupProp>
{
    public enum Tab
    {
        Achievements,
    }

    public Tab ActiveTab { get; private set; }

    public RecordPopupProp SetActiveTab(Tab tab)
    {
        ActiveTab = tab;
        return this;
    }
}

public sealed class RecordPopup : Popup<RecordPopup, RecordPopupProp>
{
    [SerializeField] EvledorTabPanel tabPanel;

    // Achievement
    [Header("Achievement")]
    [SerializeField] Text achievementNumberText;
    [SerializeField] RectTransform achievementProgressBar;
    [SerializeField] AchievementListAdapter achievementAdapter;
    [SerializeField] GameObject achievementClaimBadge;
    [SerializeField] EvledorButton achievementPlatformButton;
    /// <summary>
    /// Width of the progress bar at 100%; the bar's width is this value times the completed
    /// fraction.
    /// </summary>
    public float progressFullWidth;

    // Record
    [Header("Record")]
    [SerializeField] RecordListAdapter recordAdapter; 
    [SerializeField] Text trophyCountText;
    [SerializeField] Text starCountText;
    [SerializeField] GameObject profileGroup;
    [SerializeField] EvledorProfileImage profileImage;
    [SerializeField] Text nameText;
    
    int totalTrophyCount_;
    int totalStarCount_;
    WorldDataManager worldDataManager_;
    SocialGaming.IGamingBridge gamingBridge_;
    PlayRuleDataProvider playRuleProvider_;
    AchievementDataProvider achievementProvider_;
    PlayerAchievementService achievementService_;
    PlayerGameService gameService_;
    
    /// <summary>
    /// Any value from 0 to 1 replaces the real achievement fraction on the bar, while the default
    /// of -1 leaves it unused.
    /// </summary>
    public float testPercentage = -1;

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "jewel_bar_without_buy" };
    }

    protected override void OnAwake()
    {
        worldDataManager_ = Backpack.Locator.Resolve<WorldDataManager>();
        gamingBridge_ = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();
        var dataManager = Backpack.Locator.Resolve<DataManager>();
        playRuleProvider_ = dataManager.GetProvider<PlayRuleDataProvider>();
        achievementProvider_ = dataManager.GetProvider<AchievementDataProvider>();
        
        var playerState = Backpack.Locator.Resolve<PlayerStateManager>();
        achievementService_ = playerState.GetService<PlayerAchievementService>();
        gameService_ = playerState.GetService<PlayerGameService>();
        // Subscribed in OnAwake and removed in OnDestroy, so the badge tracks updates for the
        // object's whole life, not only while the popup is open.
        achievementService_.OnUpdate += UpdateAchievementClaimBadge;
        achievementPlatformButton.SetClickHandler(OnAchievementPlatformClick);

        UpdateAchievementClaimBadge();
        // The totals are computed only here, not on each open.
        UpdateTotalCounts();
    }

    protected override void OnDestroy()
    {
        achievementService_.OnUpdate -= UpdateAchievementClaimBadge;
    }

    void UpdateAchievementClaimBadge()
    {
        bool hasUnclaimedAchievement = achievementService_.HasUnclaimedAchievements();
        achievementClaimBadge.SetActive(hasUnclaimedAchievement);
    }

    void OnAchievementPlatformClick()
    {
        AchievementManager.OpenPlatformUI();
    }

    void UpdateTotalCounts()
    {
        int allCount = worldDataManager_.GetAllLevelCount();
        // Each level counts three stars, so 40 levels give a star total of 120.
        totalStarCount_ = allCount * 3;

        int maxLevel = worldDataManager_.GetLastPlayableLevel();
        totalTrophyCount_ = 0;
        // Each level from 1 through the last playable one adds two trophies when it has level data
        // and a challenge. Example: 3 qualifying levels plus 4 extra levels give 6 + 8 = 14.
        for (int i = 1; i <= maxLevel; i++)
        {
            var levelId = LevelId.WorldLevel(i);
            var data = worldDataManager_.GetLevelData(levelId);
            bool hasCheckMode = playRuleProvider_.PlayRule.HasChallenge(levelId);
            if (data == null || !hasCheckMode)
            {
                continue;
            }
            totalTrophyCount_ += 2;
        }

        int extraLevelTrophyCount = worldDataManager_.AllExtraLevelCount * 2;
        totalTrophyCount_ += extraLevelTrophyCount;
    }

    protected override void OnOpen()
    {
        UpdateAchievementProgress();
        
        switch (Prop.ActiveTab)
        {
            case RecordPopupProp.Tab.Achievements:
                // The tab enum value doubles as the tab panel index, so Achievements selects tab
                // 0.
                tabPanel.SetActiveTab((int)RecordPopupProp.Tab.Achievements);
                break;
        }
        
        recordAdapter.UpdateList();
        achievementAdapter.UpdateList();
        
        UpdateProfile();
        UpdateTrophyCount();
        UpdateStarCount();
    }

    void UpdateProfile()
    {
        // The profile group is shown only when the gaming bridge is authorized; otherwise the name
        // and picture are left unchanged.
        profileGroup.SetActive(gamingBridge_.IsAuthorized());
        if (!gamingBridge_.IsAuthorized())
        {
            return;
        }
        
        string userId = gamingBridge_.GetUserGameId();
        var name = gamingBridge_.GetName(userId);
        var pictureUrl = gamingBridge_.GetProfilePictureUrl(userId);
        nameText.text = name;
        profileImage.SetImage(pictureUrl, true);
    }

    void UpdateTrophyCount()
    {
        int trophyCount = gameService_.ComputeAllTrophyCount();
        trophyCountText.text = $"{trophyCount}/{totalTrophyCount_}";
    }

    void UpdateStarCount()
    {
        int starCount = gameService_.ComputeAllStarCount();
        starCountText.text = $"{starCount}/{totalStarCount_}";
    }
    
    void UpdateAchievementProgress()
    {
        int completeCount = achievementService_.GetAllCompletedCount();
        int allCount = achievementProvider_.GetAllAchievementsCount();
        // Example: 7 of 20 completed gives 0.35, so the bar is 0.35 times progressFullWidth wide.
        // Clamp01 keeps the fraction within 0 to 1.
        float progressT = Mathf.Clamp01(completeCount / (float)allCount);

        if (testPercentage >= 0 && testPercentage <= 1)
        {
            progressT = testPercentage;
        }

        string completeText = completeCount + "/" + allCount;

        achievementNumberText.text = completeText;
        achievementProgressBar.SetSize(progressFullWidth * progressT, achievementProgressBar.sizeDelta.y);
    }
}
