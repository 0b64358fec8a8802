/// <summary>
/// Touch event listener that receives TouchEventData for each click.
/// </summary>
public interface IClickEvent : IEventBase, ITouchEventBase
{
    void OnClick(TouchEventData eventData);
}
