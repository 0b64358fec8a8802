public sealed class PlayerItemState : Record
{
    public string idx;

    public readonly SafeInt safeCount = new SafeInt(0);

    /// <summary>
    /// 개수가 0개면 인벤토리에 없다고 보면 됩니다.
    /// </summary>
    public bool Exists { get { return safeCount.UnsafeValue > 0; } }
}
