/// <summary>
/// Marks the touch event interfaces (click, drag, pinch) that touch recognizers call.
/// </summary>
public interface ITouchEventBase
{
}
