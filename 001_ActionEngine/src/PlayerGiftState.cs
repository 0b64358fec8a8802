using System;

/// <summary>
/// 선물 상태 유저DB 소유
/// </summary>
public sealed class PlayerGiftState : Record
{
    public int giftCount;
    public DateTime nextGiftTimeUtc = DateTime.UtcNow;

    protected override void SetupMergeStrategy()
    {
        // When merging saves, an incoming giftCount is taken only if it is at least the local one,
        // so merges never lower the count.
        base.SetMergeStrategy("giftCount", x => x.Cast(0) >= giftCount);
    }
}
