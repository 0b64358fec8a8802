/// <summary>
/// Marks an interface as a set of event handlers that a registry can call.
/// </summary>
public interface IEventBase
{
}
