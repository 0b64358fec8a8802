/*
 * Game event listener for phase start and for phase end with a success flag.
 */
using UnityEngine;

public interface IPhaseLifecycleEvent : IEventBase, IGameEvent
{
    void OnPhaseStart();

    void OnPhaseEnd(bool success);
}
