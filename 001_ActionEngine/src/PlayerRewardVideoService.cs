/// <summary>
/// 동영상 보고 획득한 보상 유저DB 소유
/// </summary>
public sealed class PlayerRewardVideoService : PlayerStateServiceBase
{
    PlayerInventoryService inventoryService_;
    PlayerHeartService heartService_;
    PlayRuleDataProvider playRuleProvider_;

    /// <summary>
    /// These fields are only set here, so this must run before GetHeart or GetRewardCube. The
    /// services come from ServiceManager and the rule table from DataManager.
    /// </summary>
    protected override void OnInitialize()
    {
        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
        heartService_ = ServiceManager.GetService<PlayerHeartService>();
        playRuleProvider_ = DataManager.GetProvider<PlayRuleDataProvider>();
    }

    public void GetHeart()
    {
        heartService_.IncreaseHeart(1);
    }

    public int GetRewardCubeCount()
    {
        return playRuleProvider_.PlayRule.ad_reward_cube;
    }

    /// <summary>
    /// Reads the cube amount from the play rules and adds it to the inventory. IncreaseCube ignores
    /// a count of zero or less, but that count is still returned as given.
    /// </summary>
    public int GetRewardCube()
    {
        var count = GetRewardCubeCount();
        inventoryService_.IncreaseCube(count);
        return count;
    }
}
