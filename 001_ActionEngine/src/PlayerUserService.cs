using System;

/// <summary>
/// 주의: 로그인, 로그아웃, 롤백 제어는 별도로 다른 서비스들을
/// 제어하는 뭔가 더 큰 무언가에서 별도로 작업해야 합니다
/// </summary>
public sealed class PlayerUserService : PlayerStateServiceBase
{
    AchievementDataProvider achievementDataProvider_;
    PremiumChecker premiumChecker_;
    PlayerGameService gameService_;
    PlayerInventoryService inventoryService_;
    PlayerRecordService recordService_;
    PlayerHeartService heartService_;
    PlayerAchievementService achievementService_;

    protected override void OnInitialize()
    {
        premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
        achievementDataProvider_ = DataManager.GetProvider<AchievementDataProvider>();

        gameService_ = ServiceManager.GetService<PlayerGameService>();
        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
        recordService_ = ServiceManager.GetService<PlayerRecordService>();
        heartService_ = ServiceManager.GetService<PlayerHeartService>();
        achievementService_ = ServiceManager.GetService<PlayerAchievementService>();
    }

    //
    // 제어
    //
    /// <summary>
    /// 유저의 기본 상태를 세팅합니다. 보통 처음 만들어질 때 호출될 겁니다.
    /// </summary>
    public void EnsureDefaultState()
    {
        // 새로만든 상태면..
        bool isNewState = recordService_.HasRecord("ourMemberSince") == false;

        // Hearts are charged on every call, not only for new states.
        heartService_.ChargeHearts();

        if (isNewState)
        {
            // 디펄트 진행상황이 없는 경우 만듦
            gameService_.EnsureDefaultProgress();

            // The join time is stored as epoch milliseconds in a record; its existence is what
            // marks a state as no longer new.
            recordService_.RunRecordFunc("ourMemberSince", DateTimeUtil.GetTimeMillis(PlayerStateManager.UtcNow));
        }

        // 디펄트 기본 마스코트
        inventoryService_.EnsureMascot("max");

        // 히든 레벨 오픈시 세팅
        gameService_.EnsureAllHiddenLevelProgress();

        // payer에 보관되었던 premium 상태 사용
        if (RootState.flag.boughtPremium)
            premiumChecker_.EnablePremium();
        else
            premiumChecker_.DisablePremium();
    }

    /// <summary>
    /// 접속 날짜 관련 비즈니스 로직을 처리합니다.
    /// </summary>
    public void CheckDailyLogin(int addDays = 0)
    {
        var today = PlayerStateManager.UtcNow;
        // Only positive offsets shift the date; zero or negative ones use the real time.
        if (addDays > 0)
            // 테스트 상에서 시간을 조작시 사용됩니다. 12시에 up 되는 방식은 현재로선 사용하지 않습니다.
            today = today.AddDays(addDays).ToUniversalTime();

        DateTime? lastDay = RootState.lastDay;
        bool sameDay = CheckIfSameDay(lastDay, today);
        bool consecutiveDays = CheckIfConsecutiveDays(lastDay, today);

        // lastDay is updated even on a same-day login, so the streak is measured from the latest
        // login.
        RootState.lastDay = today;
        RootState.MarkDirty();

        if (sameDay)
            return;

        // A gap of more than a day resets the streak to 1; the first ever login also counts as 1.
        if (!consecutiveDays)
            RootState.maxConsecutiveDays = 1;
        else
            ++RootState.maxConsecutiveDays;

        RootState.MarkDirty();

        UpdateLoginAchievement(RootState.maxConsecutiveDays);
    }

    void UpdateLoginAchievement(int consecutiveDays)
    {
        string idx = achievementDataProvider_.GetLoginAchievementIdx(consecutiveDays);
        if (idx == null)
            return;

        // The achievement is looked up for this exact streak length; lengths with no entry are
        // skipped.
        achievementService_.IncreaseAchievement(idx, 1, true);
    }

    bool CheckIfSameDay(DateTime? lastDay, DateTime today)
    {
        if (lastDay.HasValue == false)
            return false;

        var m = lastDay.Value;
        // Compares calendar fields of two UTC times, so the day boundary is midnight UTC.
        if (m.Year != today.Year)
            return false;
        if (m.Month != today.Month)
            return false;
        if (m.Day != today.Day)
            return false;
        return true;
    }

    bool CheckIfConsecutiveDays(DateTime? lastDay, DateTime today)
    {
        if (lastDay.HasValue == false)
            return false;

        // lastDay는 같은 날짜기 때문에 +1 해도 시간 정보가 날아갈 염려는 없습니다.
        var tomorrow = lastDay.Value.AddDays(1);
        // Adds a day to lastDay and compares calendar dates; 31 Jan is followed by 1 Feb
        // correctly.
        return CheckIfSameDay(tomorrow, today);
    }
}
