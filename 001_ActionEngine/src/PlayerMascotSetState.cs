/// <summary>
/// 마스코트 셋 진행상태 유저DB 소유
/// </summary>
public sealed class PlayerMascotSetState : Record
{
    //
    // 필드
    //
    public string id;
    public bool isCompleted;
    public bool allCleared;
    public bool clearRewarded;
}
