/*
 * Gate locker stages: CLOSED is zero, followed by JEWEL, SOCIAL and TIME.
 */
using UnityEngine;

public enum GateLockerProgress
{
    CLOSED = 0,
    JEWEL,
    SOCIAL,
    TIME,
}
