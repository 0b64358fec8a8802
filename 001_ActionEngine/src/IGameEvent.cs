/// <summary>
/// Marks the event interfaces that GameScene's registry handles (Listen, Emit, WaitFor).
/// </summary>
public interface IGameEvent
{
}
