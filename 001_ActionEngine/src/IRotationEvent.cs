/*
 * Game event listener for rotation start, rotation end, obstacles and view type changes.
 */
using UnityEngine;

public interface IRotationEvent : IEventBase, IGameEvent
{
    void OnRotationStart();

    void OnRotationEnd(Vector3 angle);

    void OnObstacleFound();

    void OnViewTypeChanged(ViewType viewType, bool changed);
}
