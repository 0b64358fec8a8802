using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 터치 스테이트에 대한 컨텍스트를 정의하기 위한 컨텍스트 인터페이스
/// </summary>
public interface ITouchStateContext
{
    /// <summary>
    /// Swaps the current touch state.
    /// </summary>
    void SwitchState(ITouchState state);

    /// <summary>
    /// 코루틴을 컨텍스트 환경에서 실행시킴.
    /// </summary>
    Coroutine StartCoroutine(IEnumerator enumerator);

    /// <summary>
    /// 코루틴을 컨텍스트 환경에서 중단함.
    /// </summary>
    void StopCoroutine(Coroutine coroutine);

    /// <summary>
    /// 이벤트 전파
    /// 상태 당 이벤트 우산을 1개씩 둔 건, 들고있어야 할 노드가 많다고 판단하여 유니버셜 1개로 합침.
    /// 실행 당 이벤트 우산을 1개 더 두는 방식도 가능하나, 우산 인스턴스 수에 비해 장점이 덜하여 기각.
    /// </summary>
    void Emit<T>(Action<T> handler)
        where T : ITouchEventBase;
}
