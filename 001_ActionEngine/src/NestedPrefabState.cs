using System;
using UnityEngine;

/// <summary>
/// NORMAL is 0, the state of a default value.
/// </summary>
public enum NestedPrefabState
{
    NORMAL = 0,
    /// <summary>
    /// 참조 프리팹이 변경된 상태
    /// </summary>
    DIRTY,
    /// <summary>
    /// 참조 프리팹과 상위 프리팹의 타입 불일치로 참조가 끊어진 상태(대표적으로, Generic Type 변경 등)
    /// </summary>
    ERROR,
}
