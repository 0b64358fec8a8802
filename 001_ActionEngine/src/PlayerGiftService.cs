/*
 * Gives timed free gifts. GetFreeGift refuses while the stored next-gift time is still ahead.
 * Otherwise it increments the gift count, adds a random cube reward, and sets the next gift time
 * from a delay the provider picks for that count.
 */
using System;

// [Dependencies]
// RecordManager
// DataManager
// ServiceManager
// PlayerInventoryService

public sealed class PlayerGiftService : PlayerStateServiceBase
{
    public PlayerGiftService()
    {
    }
    
    protected override void OnInitialize()
    {
        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
        provider_ = DataManager.GetProvider<GiftDataProvider>();
    }
    
    /// <summary>
    /// Sets the next gift time to now, so the next GetFreeGift call succeeds.
    /// </summary>
    public void __ResetGift()
    {
        var giftState = RootState.gift;
        giftState.nextGiftTimeUtc = DateTime.UtcNow;
        giftState.MarkDirty();
    }

    public DateTime GetNextGiftTimeUtc()
    {
        var state = RootState.gift;
        return state.nextGiftTimeUtc;
    }

    public PlayerGiftResult GetFreeGift()
    {
        var state = RootState.gift;
        
        var now = DateTime.UtcNow;
        if (now < state.nextGiftTimeUtc)
        {
            throw StateOperationException.Create(StateOperationError.GIFT_EXPIRED);
        }

        ++state.giftCount;
        var cube = provider_.GetRandomReward();
        inventoryService_.IncreaseCube(cube);
        
        // The provider's value is added as minutes, and it grows with giftCount, which was
        // incremented just above.
        var nextGiftSeconds = provider_.GetNextFreeGiftTime_min(state.giftCount);
        state.nextGiftTimeUtc = now.AddMinutes(nextGiftSeconds).ToUniversalTime();
        state.MarkDirty();
        
        RecordManager.Incremental("receivedFreeGifts", 1);
        
        var result = new PlayerGiftResult
        {
            cube = cube,
        };
        return result;
    }

    private PlayerInventoryService inventoryService_;
    private GiftDataProvider provider_;
}
