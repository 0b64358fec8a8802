/// <summary>
/// Result of a gift; cube holds the cubes gained.
/// </summary>
public struct PlayerGiftResult
{
    /// <summary>
    /// 획득한 큐브 개수
    /// </summary>
    public int cube;
}
