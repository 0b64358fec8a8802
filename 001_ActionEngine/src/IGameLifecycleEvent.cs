/*
 * Game event listener for game start and game finish notifications.
 */
using UnityEngine;

public interface IGameLifecycleEvent : IEventBase, IGameEvent
{
    void OnGameStart();

    void OnGameFinish();
}
