using UnityEngine;

// 스킬 타입별 한방 돌진 길찾기 힌트 액션
public enum PathHintAction
{
    /// <summary>
    /// Single steps for a one-shot path hint; ROTATE_1 to ROTATE_3 are separate values.
    /// </summary>
    LEFT,
    RIGHT,
    ROTATE_1,
    ROTATE_2,
    ROTATE_3,
    PORTAL,
    STAY,
}
