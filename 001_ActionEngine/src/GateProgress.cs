/*
 * Gate progress stages: CLOSED (zero, the default), OPENED, then UNLOCKED.
 */
using UnityEngine;

public enum GateProgress
{
    CLOSED = 0,
    OPENED,
    UNLOCKED,
}
