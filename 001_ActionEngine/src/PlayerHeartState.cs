using System;

/// <summary>
/// 하트 상태 유저DB 소유
/// 실제 진행상황은 PlayerViewModel을 참조할것
/// </summary>
public sealed class PlayerHeartState : Record
{
    /// <summary>
    /// 채워진 하트 수
    /// charge시 증가, 사용시 감소
    /// </summary>
    public int fillCount;

    /// <summary>
    /// 시간 경과로 충전되는 최대 하트 수
    /// </summary>
    public int maxCount = 5;

    /// <summary>
    /// 하트 하나가 충전되는 시간 (단위: 초)
    /// </summary>
    public int chargeTimeSec = 3600;

    /// <summary>
    /// 마지막으로 하트를 사용한 시간 (UTC)
    /// </summary>
    public DateTime lastUsedTimeUtc = DateTimeUtil.Jan1st1970;

    /// <summary>
    /// 무한 하트 종료 시간 (UTC)
    /// </summary>
    public DateTime freeLimitTimeUtc = DateTimeUtil.Jan1st1970;

    /// <summary>
    /// 주의: 단지 상태 agent!이므로 특수한 하트 제어시에는 PlayerHearService 참조!
    /// 무한 하트 여부 확인
    /// </summary>
    public bool IsFreeNow(DateTime now_utc)
    {
        // Inclusive: free hearts still apply at the exact end time.
        return freeLimitTimeUtc >= now_utc;
    }

    /// <summary>
    /// 무한하트를 주는 경우
    /// </summary>
    public void IncreaseFreeHours(DateTime now_utc, int hours)
    {
        DateTime t = now_utc;
        if (IsFreeNow(now_utc))
            // 이미 무한 하트 상태면 남은 시간을 늘림
            t = freeLimitTimeUtc;

        freeLimitTimeUtc = t.AddHours(hours).ToUniversalTime();
    }

    /// <summary>
    /// 하트를 최대치까지 채우고 새로 채워진 하트 수를 반납합니다.
    /// </summary>
    public int RefillHearts(DateTime now_utc)
    {
        // Charging first makes the returned count exclude hearts already earned over time.
        ChargeHearts(now_utc);
        int realcount = this.maxCount - this.fillCount;
        this.fillCount = this.maxCount;
        this.lastUsedTimeUtc = now_utc;
        // After over-max Increase, fillCount can exceed maxCount; the max avoids a negative
        // result, and the refill then lowers it to maxCount.
        return UnityEngine.Mathf.Max(0, realcount);
    }

    /// <summary>
    /// 마지막 사용 시간 이후 경과한 시간만큼 하트를 충전합니다. (최대값 초과 불가)
    /// </summary>
    public bool ChargeHearts(DateTime now_utc)
    {
        // A full or over-full state earns nothing, and lastUsedTimeUtc is left alone.
        if (this.fillCount >= this.maxCount)
            return false;

        double delta = (now_utc - this.lastUsedTimeUtc).TotalSeconds;
        // Whole charges only: 5400 s elapsed at 3600 s each gives 1 heart.
        float chargeCount = UnityEngine.Mathf.Floor((float)delta / this.chargeTimeSec);

        if (chargeCount <= 0f)
            return false;

        int remainIdleCount = UnityEngine.Mathf.Max(0, maxCount - this.fillCount);
        chargeCount = UnityEngine.Mathf.Min(chargeCount, remainIdleCount);

        this.fillCount += (int)chargeCount;
        float predictedTime = chargeCount * this.chargeTimeSec;
        // The clock advances by the time actually spent on charging, not to now, so a partial
        // charge carries over: 1 heart from 5400 s leaves 1800 s counted.
        this.lastUsedTimeUtc = this.lastUsedTimeUtc.AddSeconds(predictedTime).ToUniversalTime();
        return true;
    }
    
    /// <summary>
    /// 하트 하나를 사용합니다.
    /// </summary>
    public void Consume(DateTime now_utc)
    {
        ChargeHearts(now_utc);

        if (this.fillCount <= 0)
            throw StateOperationException.Create(11);

        // Timing restarts only when leaving full, since no charge time builds up while full.
        if (this.fillCount >= this.maxCount)
            this.lastUsedTimeUtc = now_utc;

        this.fillCount--;
    }

    /// <summary>
    /// 갑자기 훌쭉 늘어나는 경우 (초과 가능)
    /// </summary>
    public void Increase(DateTime now_utc, int count)
    {
        ChargeHearts(now_utc);

        // No cap here, so hearts can exceed maxCount; resetting the time restarts the charge
        // timer.
        this.fillCount += count;
        this.lastUsedTimeUtc = now_utc;
    }
}
