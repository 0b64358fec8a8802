/// <summary>
/// 기록 상태 유저DB 소유
/// </summary>
public sealed class PlayerRecordState : Record
{
    //
    // 필드
    //
    public string idx;
    public double value;
    public string tag;
    public bool isSet;
}
