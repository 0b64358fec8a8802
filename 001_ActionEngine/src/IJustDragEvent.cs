/// <summary>
/// Touch event listener for drag begin, drag update and drag end.
/// </summary>
public interface IJustDragEvent : IEventBase, ITouchEventBase
{
    void OnBegin(TouchEventData eventData);

    void OnDrag(TouchEventData eventData);

    void OnEnd(TouchEventData eventData);
}
