using UnityEngine;

/// <summary>
/// Pause and resume of the play-time display.
/// </summary>
public interface IPlayTimeEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// play time text가 일시정지 상태임을 알림
    /// </summary>
    void OnPlayTimePause();

    /// <summary>
    /// play time text가 흘러가기 시작함을 알림
    /// </summary>
    void OnPlayTimeResume();
}
