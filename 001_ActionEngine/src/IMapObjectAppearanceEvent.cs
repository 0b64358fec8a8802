using UnityEngine;

/// 맵 오브젝트 등장 이벤트 아우브렐라
public interface IMapObjectAppearanceEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Sets listener order for appearance events.
    /// </summary>
    int enableEventPriority { get; }

    /// <summary>
    /// 팝업의 등장을 강제로 보장할 필요가 생길 수 있어 강제 실행을 추가함
    /// </summary>
    void NotifyForceExecute();

    void OnMapObjectAppearanceBegin();

    void OnMapObjectAppearanceEnd();
}
