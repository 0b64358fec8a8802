/*
 * Root record of one player's saved state, holding nested records and keyed collections that the
 * state services reach through RootState. Each accessor calls GetOrCreate and writes the key back
 * into the record, so lookups yield a usable record even for ids never stored. GetGate is the one
 * exception: it returns null for non-world levels. World levels are stored by number in levels,
 * and other categories go into extraLevels under a combined string key.
 */
using System;

/// <summary>
/// 유저 상태
/// </summary>
public sealed class PlayerState : Record
{
    public const int VERSION = 3;
    /// <summary>
    /// Turns a mascot id into its item id: mascot "max" is stored under item "mascot_max".
    /// </summary>
    public const string MASCOT_ITEM_PREFIX = "mascot_";
    public const string LOCAL_USER_ID = "localUser";

    [Obsolete]
    public string fbId;
    public string activeMascotId = "max";

    /// <summary>
    /// 주의: PlayerData 전체 백업 기능을 사용하고 있고
    /// 개인적인 게임 상태를 PlayerState로 제한하므로
    /// 로그인 정보를 담고 있지 않는 로컬유저 하나는
    /// 필요한 상황이 생긴다.. 해당 정보를 갖기 위해서 localId를 넣어둔 상태 (20180815)
    /// </summary>
    [Obsolete]
    public string name = "LocalPlayer";

    /// <summary>
    /// Time of the latest daily login check. While it is null, neither the same-day test nor the
    /// consecutive-day test holds.
    /// </summary>
    public DateTime? lastDay;
    /// <summary>
    /// Login streak: reset to 1 after a gap, raised by one on the next calendar day, and left
    /// unchanged on the same day.
    /// </summary>
    public int maxConsecutiveDays = 1;

    /// <summary>
    /// 레벨 진행 상태
    /// </summary>
    public readonly PlayerGameState game = new PlayerGameState();

    public readonly PlayerHeartState heart = new PlayerHeartState();
    public readonly PlayerGiftState gift = new PlayerGiftState();
    public readonly PlayerFlagState flag = new PlayerFlagState();
    public readonly StrRecordCollection<PlayerItemState> items = new StrRecordCollection<PlayerItemState>();
    public readonly StrRecordCollection<PlayerAchievementState> achievements = new StrRecordCollection<PlayerAchievementState>();
    public readonly IntRecordCollection<PlayerGateState> gates = new IntRecordCollection<PlayerGateState>();

    /// <summary>
    /// (key: level(인덱스: 0))
    /// </summary>
    public readonly IntRecordCollection<PlayerLevelState> levels = new IntRecordCollection<PlayerLevelState>();
    public readonly StrRecordCollection<PlayerRecordState> records = new StrRecordCollection<PlayerRecordState>();
    public readonly StrRecordCollection<PlayerMascotSetState> mascotSets = new StrRecordCollection<PlayerMascotSetState>();
    public readonly StrRecordCollection<PlayerLevelState> extraLevels = new StrRecordCollection<PlayerLevelState>();

    
    
    //
    // 재화 관리
    //
    public PlayerItemState GetItem(string idx)
    {
        // A missing id yields a new record, so an unknown item reads as a zero count. The idx is
        // set so a new record knows its own key.
        var item = items.GetOrCreate(idx);
        item.idx = idx;
        return item;
    }

    public int CountOwnedItems(string itemPrefix)
    {
        int count = 0;
        foreach (var kv in items)
        {
            // Only positive counts are counted, so zero-count records left by lookups are skipped.
            // With mascot_max=1 and mascot_a=0, the prefix "mascot_" gives 1.
            if (kv.Key.StartsWith(itemPrefix) &&
                kv.Value.safeCount.Value > 0)
            {
                ++count;
            }
        }
        return count;
    }

    //
    // 업적 관리
    //
    public PlayerAchievementState GetAchievement(string idx)
    {
        var ach = achievements.GetOrCreate(idx);
        ach.idx = idx;
        return ach;
    }
    
    //
    // 스테이지 진행 관리
    //
    /// <summary>
    /// 스테이지 진행 상태를 얻습니다.
    /// </summary>
    public PlayerGateState GetGate(LevelId levelId)
    {
        // Only world levels have gates; callers must handle null for other categories.
        if (levelId.IsWorldLevel == false)
            return null;

        var gate = gates.GetOrCreate(levelId.level);
        gate.level = levelId.level;
        return gate;
    }

    //
    // 레벨 관리
    //
    /// <summary>
    /// 레벨 진행 상태를 얻습니다.
    /// </summary>
    public PlayerLevelState GetLevel(LevelId levelId)
    {
        if (levelId.IsWorldLevel)
            return GetWorldLevel(levelId.level);

        return GetExtraLevel(levelId.category, levelId.level);
    }

    PlayerLevelState GetWorldLevel(int level)
    {
        var levelState = levels.GetOrCreate(level);
        levelState.level = level;
        return levelState;
    }

    PlayerLevelState GetExtraLevel(string category, int level)
    {
        // Category and level share one string key, so category "sp" with level 3 is stored as
        // "sp_3".
        var key = category + "_" + level;
        var levelState = extraLevels.GetOrCreate(key);
        levelState.category = category;
        levelState.level = level;
        return levelState;
    }

    /// <summary>
    /// 운용 자료를 얻습니다.
    /// </summary>
    public PlayerRecordState GetRecord(string idx)
    {
        var @as = records.GetOrCreate(idx);
        @as.idx = idx;
        return @as;
    }

    public PlayerMascotSetState GetMascotSet(string id)
    {
        var @as = mascotSets.GetOrCreate(id);
        @as.id = id;
        return @as;
    }
}
