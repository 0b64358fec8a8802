/// <summary>
/// System event listener for player state prepared and cleared notifications.
/// </summary>
public interface IPlayerStateEvent : ISystemEvent, IEventBase
{
    void OnPlayerStatePrepared();

    void OnPlayerStateCleared();
}
