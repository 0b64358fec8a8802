using UnityEngine;

/// per umbrella type
public interface IGirlObjectEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Passes the girl object that was met.
    /// </summary>
    void OnMeetGirl(GirlObject girl);
}
