/// <summary>
/// The data of a pinch update (IPinchZoomEvent.OnUpdate); nothing in the game raises pinches, so
/// it carries nothing.
/// </summary>
public sealed class PinchZoomEventData
{
}
