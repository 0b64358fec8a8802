/*
 * Manages the player's hearts in three modes: unlimited for premium, free during a timed window,
 * and otherwise a count that recharges over time. Reads that report counts or times call
 * ChargeHearts first, so time-based recharge is applied before answering. OnHeartUpdate fires
 * whenever the heart state notifies its listeners. The listener is moved to the new heart state
 * whenever the store is replaced.
 */
using System;
using Backpack;
using UnityEngine;
using Puppy;

// [Dependencies]
// PlayRuleDataProvider
// PlayerRecordService
// PremiumChecker

public sealed class PlayerHeartService : PlayerStateServiceBase
{
    public event Action OnHeartUpdate;
    
    public PlayerHeartService()
    {
    }
    
    protected override void OnInitialize()
    {
        premiumChecker_ = Locator.Resolve<PremiumChecker>();
        playRuleProvider_ = DataManager.GetProvider<PlayRuleDataProvider>();
        
        recordService_ = ServiceManager.GetService<PlayerRecordService>();
        
        UpdateStateListener();
    }
    
    protected override void OnStoreUpdated()
    {
        UpdateStateListener();
    }
    
    /// <summary>
    /// Removes the listener from the old heart state before listening on the new one, so a replaced
    /// store stops raising events. A null heart state is allowed.
    /// </summary>
    private void UpdateStateListener()
    {
        if (listenedState_ != null)
        {
            listenedState_.Unlisten(EmitHeartUpdate);
        }
        listenedState_ = RootState.heart;
        listenedState_?.Listen(EmitHeartUpdate);
    }
    
    private void EmitHeartUpdate()
    {
        if (OnHeartUpdate != null)
        {
            OnHeartUpdate();
        }
    }
    
    /// <summary>
    /// The returned count already includes hearts recharged since the last use.
    /// </summary>
    public int GetHeartCount()
    {
        ChargeHearts();
        return RootState.heart.fillCount;
    }
    
    public bool IsHeartAvailable()
    {
        if (IsUnlimitedNow())
        {
            return true;
        }
        
        ChargeHearts();
        return RootState.heart.fillCount > 0;
    }
    
    public bool IsUnlimitedNow()
    {
        var heartType = GetCurrentHeartType();
        return heartType == HeartType.FREE_HOURS || heartType == HeartType.UNLIMITED;
    }
    
    /// <summary>
    /// Only normal mode can refill, and only below the maximum count.
    /// </summary>
    public bool IsHeartRefillable()
    {
        var heartType = GetCurrentHeartType();
        if (heartType != HeartType.NORMAL)
        {
            return false;
        }

        var state = RootState.heart;
        return state.fillCount < state.maxCount;
    }
    
    /// <summary>
    /// Premium takes precedence over the free window. The free window still counts at its exact end
    /// time.
    /// </summary>
    public HeartType GetCurrentHeartType()
    {
        if (premiumChecker_.IsPremiumVersion)
        {
            return HeartType.UNLIMITED;
        }

        if (DateTime.UtcNow <= RootState.heart.freeLimitTimeUtc)
        {
            return HeartType.FREE_HOURS;
        }
        return HeartType.NORMAL;
    }
    
    public DateTime GetFreeLimitTime_utc()
    {
        return RootState.heart.freeLimitTimeUtc;
    }
    
    /// <summary>
    /// Example: last used at 10:00 with chargeTimeSec 1800 gives 10:30. The result is null when
    /// full or not in normal mode.
    /// </summary>
    public DateTime? GetNextTimeToCharge_utc()
    {
        ChargeHearts();
        if (!IsHeartRefillable())
        {
            return null;
        }
        
        var state = RootState.heart;
        var result = state.lastUsedTimeUtc.AddSeconds(state.chargeTimeSec);
        return result;
    }
    
    /// <summary>
    /// Example: max 5, fill 2 and 1800 seconds per heart give 3 × 1800 seconds, 90 minutes after
    /// the last use.
    /// </summary>
    public DateTime? GetNextFullChargeTime_utc()
    {
        ChargeHearts();
        if (!IsHeartRefillable())
        {
            return null;
        }
        
        var state = RootState.heart;
        var lackCount = Mathf.Max(0, state.maxCount - state.fillCount);
        var result = state.lastUsedTimeUtc.AddSeconds(state.chargeTimeSec * lackCount);
        return result;
    }
    
    public void ChargeHearts()
    {
        var state = RootState.heart;
        var isChanged = state.ChargeHearts(DateTime.UtcNow);
        if (isChanged)
        {
            state.MarkDirty();
        }
    }
    
    /// <summary>
    /// Allowed only while the stay level is at most free_heart_max_level. RefillHearts then throws
    /// if the hearts are full or not in normal mode.
    /// </summary>
    public int GetFreeHeart()
    {
        var gameState = RootState.game;
        var stayLevel = gameState.stayLevel;
        
        var playRule = playRuleProvider_.PlayRule;
        if (stayLevel > playRule.free_heart_max_level)
        {
            throw StateOperationException.Create(StateOperationError.GIFT_EXPIRED);
        }
        
        var added = RefillHearts();
        return added;
    }
    
    public int RefillHearts()
    {
        var state = RootState.heart;
        if (!IsHeartRefillable())
        {
            throw StateOperationException.Create(StateOperationError.FULL_HOURLY_HEART);
        }
        
        var added = state.RefillHearts(DateTime.UtcNow);
        state.MarkDirty();
        return added;
    }
    
    /// <summary>
    /// Refused during the free window. Outside it, the state adds the count at the current time.
    /// </summary>
    public void IncreaseHeart(int count)
    {
        var state = RootState.heart;
        if (state.IsFreeNow(DateTime.UtcNow))
        {
            throw StateOperationException.Create(StateOperationError.FULL_HOURLY_HEART);
        }
        
        state.Increase(DateTime.UtcNow, count);
        state.MarkDirty();
    }
    
    /// <summary>
    /// Does nothing for premium or free-hour players. Otherwise each heart is consumed and recorded
    /// one at a time.
    /// </summary>
    public void ConsumeHeart(int count = 1)
    {
        var type = GetCurrentHeartType();
        if (type != HeartType.NORMAL)
        {
            return;
        }
        
        var state = RootState.heart;
        for (var i = 0; i < count; i++)
        {
            state.Consume(DateTime.UtcNow);
            recordService_.RunRecordFunc("usedHearts", 1.0f);
        }
        state.MarkDirty();
    }
    
    /// <summary>
    /// Replaces the free window's end with now plus the given minutes. IncreaseFreeHeartHours
    /// instead adds hours through the state.
    /// </summary>
    public void SetHeartTime(int minutes)
    {
        var state = RootState.heart;
        state.freeLimitTimeUtc = DateTime.UtcNow.AddMinutes(minutes).ToUniversalTime();
        state.MarkDirty();
    }
    
    public void SetHeartRefillTime(int seconds)
    {
        var state = RootState.heart;
        state.lastUsedTimeUtc = DateTime.UtcNow;
        state.chargeTimeSec = seconds;
        state.MarkDirty();
    }
    
    public void IncreaseFreeHeartHours(int hours)
    {
        var state = RootState.heart;
        state.IncreaseFreeHours(DateTime.UtcNow, hours);
        state.MarkDirty();
    }
    
    private PlayerHeartState listenedState_;
    
    private PremiumChecker premiumChecker_;
    private PlayRuleDataProvider playRuleProvider_;
    private PlayerRecordService recordService_;
}
