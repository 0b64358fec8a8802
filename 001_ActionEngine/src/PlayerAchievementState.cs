using System;

/// <summary>
/// 업적 상태 유저DB 소유
/// </summary>
public sealed class PlayerAchievementState : Record
{
    //
    // 필드
    //
    public string idx;
    public int count;
    public bool achieved;
    public bool claimed;
    /// <summary>
    /// Initialised at construction time, so the value is the creation time until it is set
    /// explicitly.
    /// </summary>
    public DateTime achievedDate = DateTime.UtcNow;
}
