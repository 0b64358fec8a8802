/*
 * Level kinds: DEFAULT (zero), CUBE_LEVEL and SPECIAL_LEVEL.
 */
using UnityEngine;

public enum LevelKind
{
    DEFAULT = 0,
    CUBE_LEVEL,
    SPECIAL_LEVEL,
}
