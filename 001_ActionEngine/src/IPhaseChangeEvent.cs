using UnityEngine;

/// <summary>
/// Start and completion of a phase change.
/// </summary>
public interface IPhaseChangeEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// 페이즈 체인지 액션 시작 시점(연계 액션 포함)
    /// </summary>
    void OnPhaseChangeStart();

    /// <summary>
    /// 페이즈 체인지 액션 완료중 처리됨
    /// </summary>
    void OnPhaseChanged();
}
