using UnityEngine;

public enum MapCollisionType
{
    NO_COLLISION = 0,
    /// <summary>
    /// Value 1 is left free for later collision subtypes.
    /// </summary>
    FOUND_COLLISION = 2, /// 1은 걸리는 객체에 따른 스핀이나 그라운드 식견에 따라 타입이 분리될 여지를 위해 날려둠.
}
