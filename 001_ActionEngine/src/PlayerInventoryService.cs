using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 인벤토리 서비스
/// </summary>
public sealed class PlayerInventoryService : PlayerStateServiceBase
{
    public const int MAX_OWN_COUNT = 999;

    MascotDataProvider mascotProvider_;
    StrRecordCollection<PlayerItemState> listenedItems_;
    int oldOwnedMascotCount_;

    //
    // 이벤트
    //
    public event Action OnOwnedMascotCountUpdate;


    //
    // 재화 상태
    //
    public PlayerItemState Jewel
    {
        get { return RootState.GetItem("jewel"); }
    }

    public PlayerItemState Cube
    {
        get { return RootState.GetItem("cube"); }
    }


    //
    // 제어
    //
    protected override void OnInitialize()
    {
        mascotProvider_ = DataManager.GetProvider<MascotDataProvider>();

        // Listener is attached here and again on every store update, so the item collection being
        // replaced does not leave a stale subscription.
        RelistenForItems();
    }

    protected override void OnStoreUpdated()
    {
        RelistenForItems();
    }

    void RelistenForItems()
    {
        // Unlisten the old collection before swapping, otherwise a replaced collection would keep
        // firing OnItemsUpdated.
        if (listenedItems_ != null)
            listenedItems_.Unlisten(OnItemsUpdated);

        listenedItems_ = RootState.items;
        if (listenedItems_ != null)
            listenedItems_.Listen(OnItemsUpdated);
    }

    void OnItemsUpdated()
    {
        int count = GetOwnedMascotCount();
        // The event fires only when the owned-mascot count changes, not on every item edit such as
        // jewel or cube changes.
        if (oldOwnedMascotCount_ != count)
        {
            oldOwnedMascotCount_ = count;

            if (OnOwnedMascotCountUpdate != null)
                OnOwnedMascotCountUpdate();
        }
    }
    
    //
    // 인벤토리 관리
    //
    /// <summary>
    /// 수정할 수 없는 아이템 정보를 반납합니다.
    /// idx: mascot_max 같은
    /// </summary>
    public PlayerItemState GetItem(string idx)
    {
        return RootState.GetItem(idx);
    }

    /// <summary>
    /// 마스코트 아이템인 상태를 반납합니다.
    /// mascotId: max 같은
    /// </summary>
    public PlayerItemState GetMascotItem(string mascotId)
    {
        // 이거 불가피하게 스트링빌더
        StringBuilder sb = new StringBuilder(mascotId.Length + "mascot_".Length);
        sb.Append("mascot_");
        sb.Append(mascotId);
        return GetItem(sb.ToString());
    }

    /// <summary>
    /// 매스코트 셋 내 소유한 매스코트 수를 집계합니다.
    /// </summary>
    public int GetOwnedSetMascotCount(string setId)
    {
        var mascotIdList = mascotProvider_.GetMascotSet(setId);

        int count = 0;
        for (int i = 0; i < mascotIdList.Count; ++i)
        {
            // Reads UnsafeValue, so this count is for display and is not verified through the
            // SafeInt check.
            if (IsOwnedMascot_Unsafe(mascotIdList[i]))
                ++count;
        }
        return count;
    }

    /// <summary>
    /// 전체 기본 포함 매스코트 획득 수
    /// </summary>
    public int GetOwnedMascotCount()
    {
        return RootState.CountOwnedItems("mascot_");
    }

    /// <summary>
    /// 안전하지 않는 방법으로 확인합니다. 별로 안 중요함 확인하는 용도
    /// </summary>
    public bool IsOwnedMascot_Unsafe(string mascotId)
    {
        return GetMascotItem(mascotId).safeCount.UnsafeValue > 0;
    }

    public bool IsOwnedAllMascots()
    {
        int count = mascotProvider_.GetAllMascotCount();
        // Walks every mascot by index, including "max", so this is true only once the default
        // mascot is owned as well.
        for (int i = 0; i < count; ++i)
        {
            var mascot = mascotProvider_.GetDataByIndex(i);
            if (IsOwnedMascot_Unsafe(mascot.id) == false)
                return false;
        }

        return true;
    }


    //
    // 아이템 수집
    //
    public void IncreaseCube(int cubeCount)
    {
        // Zero or negative amounts are ignored silently here, while IncreaseItem throws on
        // negatives.
        if (cubeCount <= 0)
            return;

        var item = GetCubeState();
        item.safeCount.Value += cubeCount;
        item.MarkDirty();
    }

    public void IncreaseJewel(int count)
    {
        if (count <= 0)
            return;

        IncreaseItem("jewel", count);
    }

    public void ConsumeJewel(int price)
    {
        // Cube and jewel shortfalls map to error codes 12 and 10, matching
        // StateOperationException.NotEnoughMoney.
        bool isOK = ConsumeMoneyResource("jewel", price);
        if (!isOK)
            throw StateOperationException.Create(10);
    }

    public void ConsumeCube(int price)
    {
        bool isOK = ConsumeMoneyResource("cube", price);
        if (!isOK)
            throw StateOperationException.Create(12);
    }

    bool ConsumeMoneyResource(string itemId, int price)
    {
        var state = GetItemState(itemId);
        // The balance is checked before subtracting, so it never goes below zero; a negative price
        // would increase the balance.
        if (state.safeCount.Value < price)
            return false;

        state.safeCount.Value -= price;
        state.MarkDirty();
        return true;
    }

    /// <summary>
    /// 수집된 아이템의 소유 여부를 판단하고 미수집 상태일 경우 수집합니다
    /// </summary>
    public void EnsureMascot(string mascotId)
    {
        string itemId = MascotIdToItemId(mascotId);
        // Only adds when the count is zero, so calling this repeatedly keeps the count at 1
        // instead of stacking.
        if (IsOwned(itemId))
            return;

        IncreaseItem(itemId, 1);
    }

    /// <summary>
    /// 아이템 수를 늘리고 늘어난 뒤의 전체 수를 반납합니다.
    /// </summary>
    public int IncreaseItem(string itemId, int count)
    {
        // Zero is allowed and still marks the item dirty and runs the set check; only negatives
        // are rejected.
        if (count < 0)
            throw StateOperationException.Create(6);

        var state = GetItemState(itemId);
        state.safeCount.Value += count;
        state.MarkDirty();

        // Any mascot gain rechecks set completion, so a set can complete from any grant path,
        // including GiveRandomMascot and __SetItem.
        if (itemId.StartsWith("mascot_"))
        {
            // 약간 사소한 건데
            // 미리 저장해서 놓으면 매번 safe count로 매번 계산 되어서 매번 필요 없는 데이터 체크를
            // 하게 되는 문제가 있어서 아깝지만 서비스 의존성을 더 늘이는 수 밖에 없는 구조입니다.
            // 유니티엔진단의 레코드 메모리 구조상 이것보다는 낫다 판단 됩니다.
            var mascotService = ServiceManager.GetService<PlayerMascotService>();
            mascotService.CheckMascotSetComplete(MascotItemIdToMascotId(itemId));
        }
        return state.safeCount.Value;
    }

    /// <summary>
    /// 아이템을 소비합니다. 부족하면 예외가 발생합니다.
    /// </summary>
    public void ConsumeItem(string itemId, int count)
    {
        // A zero or negative count is a no-op rather than an error, unlike IncreaseItem.
        if (count <= 0)
            return;

        var state = GetItemState(itemId);
        if (state.safeCount.Value < count)
            throw StateOperationException.Create(13);

        state.safeCount.Value -= count;
        state.MarkDirty();
    }

    /// <summary>
    /// 주의: 프로덕션 코드에는 ConsumeItem을 사용하도록 하자 이거 사용금지
    /// </summary>
    public void __ClearItem(string id)
    {
        var state = GetItem(id);
        // Consumes the whole current count; with a count of zero the call returns without doing
        // anything.
        ConsumeItem(id, state.safeCount.UnsafeValue);
    }

    /// <summary>
    /// 주의: 프로덕션 코드에는 ConsumeItem을 사용하도록 하자 이거 사용금지
    /// </summary>
    public void __SetItem(string id, int count)
    {
        var state = GetItem(id);
        // Only raises the count; a target below the current count is clamped to 0 and leaves the
        // item unchanged.
        int increaseCount = Mathf.Max(0, count - state.safeCount.UnsafeValue);
        if (increaseCount > 0)
            IncreaseItem(id, increaseCount);
    }

    /// <summary>
    /// 수집된 아이템의 소유 여부를 판단합니다
    /// </summary>
    public bool IsOwned(string itemId)
    {
        var state = GetItemState(itemId);
        // Reading the count creates the entry when it is missing, so an ownership query on a new
        // id adds an empty record.
        return state.safeCount.Value > 0;
    }

    PlayerItemState GetCubeState()
    {
        return GetItemState("cube");
    }

    /// <summary>
    /// 주의: 존재하지 않는 itemId도 반납하므로 식별 문자열에 오타가 생기면 찾지 못합니다.
    /// </summary>
    PlayerItemState GetItemState(string itemId)
    {
        // 아이템 목록에 존재하지 않는 상태를 캐치할 수 있어서
        // PlayerItemState를 여기서 준비해서 반납하도록 개선됨
        return RootState.GetItem(itemId);
    }

    //
    // 텍스트 변환
    //
    public static string MascotIdToItemId(string mascotId)
    {
        return (PlayerState.MASCOT_ITEM_PREFIX + mascotId);
    }

    public static string MascotItemIdToMascotId(string itemId)
    {
        // Inverse of MascotIdToItemId, e.g. "mascot_max" becomes "max".
        return itemId.StripPrefix(PlayerState.MASCOT_ITEM_PREFIX);
    }

    public PlayerInventoryMascotResult GiveRandomMascot()
    {
        var mascotDataProvider = DataManager.GetProvider<MascotDataProvider>();
        var mascotIds = mascotDataProvider.GetMascotIds();

        var validMascotIds = new System.Collections.Generic.List<string>();
        for (int i = 0; i < mascotIds.Count; i += 1)
        {
            var mascotId = mascotIds[i];
            // "max" is excluded from the draw pool; if it is the only mascot, the pool is empty
            // and Range(0,0) returns 0, so indexing fails.
            if (mascotId == "max")
                continue;

            validMascotIds.Add(mascotId);
        }

        // The int overload of Range excludes the max, so every valid index from 0 to Count-1 can
        // be picked.
        int index = UnityEngine.Random.Range(0, validMascotIds.Count);
        var obtainedMascotId = validMascotIds[index];

        var itemId = PlayerInventoryService.MascotIdToItemId(obtainedMascotId);
        // The result count is the total after the grant, so a duplicate draw reports 2 or more.
        var totalCount = IncreaseItem(itemId, 1);
        var result = new PlayerInventoryMascotResult()
        {
            itemId = itemId,
            count = totalCount
        };

        return result;
    }
}
