/*
 * Heart kinds: NORMAL, FREE_HOURS and UNLIMITED, with NORMAL as the default.
 */
using UnityEngine;

public enum HeartType
{
    NORMAL,
    FREE_HOURS,
    UNLIMITED,
}
