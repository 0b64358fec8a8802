/// <summary>
/// 가상 터치.
/// </summary>
public struct VirtualTouch {
    /// <summary>
    /// fingerId plays the role it has in Touch: it tells simultaneous virtual touches apart.
    /// </summary>
    public int fingerId;
    public UnityEngine.TouchPhase phase;
    public UnityEngine.Vector2 position;
}
