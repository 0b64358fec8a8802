using System;
using System.Linq;

/// <summary>
/// 게이트 상태 유저DB 소유
/// </summary>
public sealed class PlayerGateState : Record
{
    /// <summary>
    /// 고정 잠금 수
    /// </summary>
    public const int LOCKER_COUNT = 3;

    //
    // 필드
    //
    public int level;
    /// <summary>
    /// 게이트 진행 상태
    /// (잠금 상태는 별개)
    /// 진행 상태는 하나만 있습니다. 잠금 진행 상태는 잠금 자리마다 별도로.
    /// </summary>
    public GateProgress progress;
    /// <summary>
    /// 프렌드 잠금 해제 목록
    /// </summary>
    GateLockerProgress[] lockersProgress = new GateLockerProgress[LOCKER_COUNT];
    /// <summary>
    /// Fixed at LOCKER_COUNT slots; the setters can grow it, but the counts only look at the first
    /// LOCKER_COUNT.
    /// </summary>
    string[] lockersFriendId = new string[LOCKER_COUNT];

    /// <summary>
    /// 게이트 열기 시작 시간 (UTC, OPENED 상태일 때만 의미 있음)
    /// </summary>
    public DateTime lastOpenTimeUtc;
    /// <summary>
    /// 거리별 친구를 잠금 해제할 소요 시간입니다. 단위: 초
    /// </summary>
    public int unlockTime;


    //
    // 공용 프로퍼티
    //
    public bool IsUnlocked { get { return progress == GateProgress.UNLOCKED; } }
    public bool IsClosed { get { return progress == GateProgress.CLOSED; } }
    public int OpenLockerCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < LOCKER_COUNT; ++i)
            {
                // Any state other than CLOSED counts as open, and missing slots read as CLOSED.
                count += (GetLockerProgress(i) != GateLockerProgress.CLOSED) ? 1 : 0;
            }
            return count;
        }
    }
    public bool IsAllLockersOpen { get { return OpenLockerCount == LOCKER_COUNT; } }


    /// <summary>
    /// 잠금 해제 완료 예정 시간 (UTC)
    /// 해제 대기 상태가 아니면 null 반환
    /// </summary>
    public DateTime? GetFullUnlockTime()
    {
        if (progress != GateProgress.OPENED)
            return null;

        // The result is clamped at 0, so lockers beyond LOCKER_COUNT cannot make it negative.
        int remainedLockerCount = UnityEngine.Mathf.Max(0, LOCKER_COUNT - OpenLockerCount);
        if (remainedLockerCount == 0)
            return null;

        int sec = unlockTime;
        // Each remaining locker adds unlockTime, e.g. 2 closed at 600 s gives 1200 s after
        // lastOpenTimeUtc.
        int remainingSec = sec * remainedLockerCount;
        return lastOpenTimeUtc.AddSeconds(remainingSec);
    }

    /// <summary>
    /// 친구 잠금 진행 상태를 얻습니다.
    /// </summary>
    public GateLockerProgress GetLockerProgress(int index)
    {
        if (lockersProgress == null)
            return GateLockerProgress.CLOSED;

        if (lockersProgress.IsValidIndex(index) == false)
            return GateLockerProgress.CLOSED;

        return lockersProgress[index];
    }

    public string GetLockerFriendId(int index)
    {
        if (lockersFriendId == null)
            return null;

        if (lockersFriendId.IsValidIndex(index) == false)
            return null;
        
        return lockersFriendId[index];
    }

    /// <summary>
    /// 친구 잠금 진행 상태를 지정합니다. (주요 게이트 상태는 별개)
    /// </summary>
    public void SetLockerProgress(int index, GateLockerProgress progress)
    {
        // Grows the array for an index past the end and fills new slots with CLOSED; a negative
        // index is not checked.
        if (lockersProgress.Length <= index)
            lockersProgress = lockersProgress.ResizeAndFill(index + 1, GateLockerProgress.CLOSED);
        lockersProgress[index] = progress;
    }

    public void SetLockerFriendId(int index, string friendId)
    {
        if (lockersFriendId.Length <= index)
            lockersFriendId = lockersFriendId.ResizeAndFill(index + 1, null);
        lockersFriendId[index] = friendId;
    }

    public void _OpenLock_test(GateLockerProgress progress)
    {
        int openCount = this.OpenLockerCount;
        if (openCount >= LOCKER_COUNT)
            return;

        // Opens the first slot after the open count, which assumes the open lockers fill the
        // lowest slots.
        lockersProgress[openCount] = progress;
    }
}
