using UnityEngine;

/// <summary>
/// 맵 - 돋보기 - 펼치기와 같은 행위를 디스패치 해주는 우산
/// [Touch 대신 Pinch를 네이밍으로 사용한 이유]
/// 미래를 위해 이벤트를 Gyroscoping Event로의 확장을 염두한 작명, 확장이 되었을 때 일괄로 Rotating등의 이벤트를 담아둘 수 있다는 장점이 존재함.
/// </summary>
public interface IPinchZoomEvent : IEventBase, ITouchEventBase
{
    /// <summary>
    /// Pinch begins, updates and ends; OnUpdate carries the current data.
    /// </summary>
    void OnBegin();

    void OnUpdate(PinchZoomEventData eventData);

    void OnEnd();
}
