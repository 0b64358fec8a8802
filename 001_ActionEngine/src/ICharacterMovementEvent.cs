using UnityEngine;

/// per umbrella type
public interface ICharacterRotationEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Raised after the character rotates.
    /// </summary>
    void OnCharacterRotated();
}

/// per umbrella type
public interface ICharacterStepEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Marks the start and end of a single step.
    /// </summary>
    void OnCharacterStepStart();
    void OnCharacterStepComplete();
}

/// per umbrella type
public interface ICharacterTransportEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Marks the start and end of a transport.
    /// </summary>
    void OnCharacterTransportStart();
    void OnCharacterTransportComplete();
}

/// per umbrella type
public interface ICharacterTravelEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// 캐릭터가 두 점 사이 이동을 완료했음을 알림
    /// </summary>
    void OnCharacterTravelFinished();

    /// <summary>
    /// 캐릭터 이동 도중 멈추는 이벤트가 있을 경우 발생
    /// </summary>
    void OnCharacterTravelStopped();
}
