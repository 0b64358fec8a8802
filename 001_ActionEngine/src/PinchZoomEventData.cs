/// <summary>
/// A pinch update: the fingers' distance over their distance when the pinch began.
/// </summary>
public sealed class PinchZoomEventData
{
    public PinchZoomEventData(float scale)
    {
        this.scale = scale;
    }

    public readonly float scale;
}
