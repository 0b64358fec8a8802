/*
 * Game event listener notified when the game times out.
 */
using UnityEngine;

public interface IGameTimeoutEvent : IEventBase, IGameEvent
{
    void OnGameTimeout();
}
