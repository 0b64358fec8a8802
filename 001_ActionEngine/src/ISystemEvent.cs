/// <summary>
/// Marks the event interfaces that GameManager's registry handles (Listen, Emit).
/// </summary>
public interface ISystemEvent
{
}
