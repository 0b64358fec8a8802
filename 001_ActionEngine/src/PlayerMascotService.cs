using System;

/// <summary>
/// 마스코트 서비스
/// </summary>
public sealed class PlayerMascotService : PlayerStateServiceBase
{
    MascotDataProvider mascotProvider_;
    PlayRuleDataProvider playRuleProvider_;
    PlayerInventoryService inventoryService_;

    //
    // 이벤트
    //
    /// <summary>
    /// 마스코트 셋 중 하나가 모두 모아졌을 때 발생합니다.
    /// 셋 번호가 파라미터입니다.
    /// </summary>
    public event Action<string> OnMascotSetComplete;


    //
    // 제어
    //
    protected override void OnInitialize()
    {
        mascotProvider_ = DataManager.GetProvider<MascotDataProvider>();
        playRuleProvider_ = DataManager.GetProvider<PlayRuleDataProvider>();

        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
    }

    /// <summary>
    /// 유저 설정 마스코트 id를 반납합니다. 
    /// </summary>
    public string ActiveMascotId
    {
        get { return RootState.activeMascotId; }
    }

    /// <summary>
    /// 소유한 마스코트만 설정할 수 있습니다.
    /// </summary>
    public void SetActiveMascot(string mascotId)
    {
        string itemId = PlayerInventoryService.MascotIdToItemId(mascotId);
        // A mascot that is not owned is rejected with code 6, so activeMascotId only ever points
        // at an owned mascot.
        if (!inventoryService_.IsOwned(itemId))
            throw StateOperationException.Create(6);

        RootState.activeMascotId = mascotId;
        RootState.MarkDirty();
    }

    /// <summary>
    /// 레벨에 지정된 마스코트가 설정되있죠
    /// 지금 스테이지 레벨에 적합한 마스코트 id를 반납합니다.
    /// 일반 레벨은 플레이어 사용 마스코트 id를 반납하며
    /// 특수 레벨은 해당 레벨에 지정된 마스코트 id를 반납합니다.
    /// </summary>
    public string GetAppropriateMascotId(LevelId levelId)
    {
        // World levels use the player's choice; other categories pick by position in the set whose
        // id equals the category.
        if (levelId.IsWorldLevel)
        {
            return ActiveMascotId;
        }

        string category = levelId.category;
        // Levels are 1-based, so level 1 reads entry 0; out of range gives null through GetValue.
        int index = levelId.level - 1;
        var mascotSet = mascotProvider_.GetMascotSet(category);
        string mascotId = mascotSet.GetValue(index, null);
        return mascotId;
    }

    /// <summary>
    /// 마스코트 셋 진행 상태를 얻습니다.
    /// </summary>
    public PlayerMascotSetState GetMascotSetState(string setId)
    {
        var mascotSetState = RootState.GetMascotSet(setId);
        return mascotSetState;
    }

    /// <summary>
    /// 마스코트 획득시 호출되며 마스코트 셋 완성 여부를 확인합니다.
    /// 마스코트 셋 완성시 이벤트를 발생시킵니다.
    /// </summary>
    public void CheckMascotSetComplete(string mascotId)
    {
        var mascot = mascotProvider_.GetData(mascotId);
        var setId = mascot.set;
        // Mascots without a set never trigger completion.
        if (setId == null)
            return;

        var setState = RootState.GetMascotSet(setId);
        bool isAleadyCompleted = setState.isCompleted;
        // Already-completed sets return early, so OnMascotSetComplete fires at most once per set.
        if (isAleadyCompleted)
            return;

        var mascotIdList = mascotProvider_.GetMascotSet(setId);
        for (int i = 0; i < mascotIdList.Count; i += 1)
        {
            var listMascotId = mascotIdList[i];
            var listMascotItemId = PlayerInventoryService.MascotIdToItemId(listMascotId);
            bool isOwned = inventoryService_.IsOwned(listMascotItemId);

            // Stops at the first missing mascot; completion is written only when every mascot in
            // the set is owned.
            if (isOwned == false)
                return;
        }

        // The flag is saved before the event is raised, so handlers already see the set as
        // completed.
        setState.isCompleted = true;
        setState.MarkDirty();

        if (OnMascotSetComplete != null)
            OnMascotSetComplete(setId);
    }

    /// <summary>
    /// 완성 셋 수를 셉니다.
    /// </summary>
    public int GetCompletedSetCount()
    {
        var setIds = mascotProvider_.GetSetIds();
        int count = 0;
        for (int i = 0; i < setIds.Count; ++i)
        {
            string setId = setIds[i];
            var setState = RootState.GetMascotSet(setId);
            if (setState.isCompleted)
                ++count;
        }
        return count;
    }

    public PortableItem GivePendingClearReward(string setId)
    {
        var setState = RootState.GetMascotSet(setId);
        // Only an all-cleared set that has not been rewarded pays out; this guards against double
        // payment.
        if (!setState.allCleared || setState.clearRewarded)
            throw StateOperationException.Create(6);

        int bonus = playRuleProvider_.PlayRule.special_level_clear_bonus_jewel;
        inventoryService_.IncreaseItem("jewel", bonus);
        // The jewel grant runs before the flag; if IncreaseItem threw, the reward would stay
        // pending.
        setState.clearRewarded = true;
        setState.MarkDirty();

        var obtained = new PortableItem();
        obtained.id = "jewel";
        obtained.count = bonus;
        return obtained;
    }

    public bool HavePendingClearReward(string setId)
    {
        var setState = RootState.GetMascotSet(setId);
        // Same condition GivePendingClearReward accepts, so true here means the payout will not
        // throw.
        return setState.allCleared && !setState.clearRewarded;
    }
}
