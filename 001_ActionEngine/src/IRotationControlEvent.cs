/*
 * Game event listener that follows rotation control through begin, update, finish start, obstacle
 * found, finished and restart; most of these carry an angle.
 */
using UnityEngine;

public interface IRotationControlEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// 이벤트 발송
    /// </summary>
    void OnRotationControlBegin(Vector3 angle);

    void OnRotationControlUpdate(Vector3 angle, MapObject obstacle);

    void OnRotationControlFinishStarted(Vector3 angle);
    void OnRotationControlObstacleFound(Vector3 angle, MapObject obstacle);
    void OnRotationControlFinished(Vector3 angle);
    void OnRotationControlRestarted();
}
