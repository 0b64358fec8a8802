/*
 * Shared game enums: play states, the bit layout of view orientation, character facing, and
 * numbered function-group action codes.
 */
using System;
using UnityEngine;

public enum GameState
{
    STATE_OVER,
    STATE_PLAY,
    STATE_ROTATING,
    STATE_DIRECTING,
    STATE_PREPARE_DIRECTING,
}

[System.Serializable]
[System.Flags]
public enum ViewType
{
    NONE = -1,

    FRONT = 0,
    BACK = 1,
    RIGHT = 2,
    LEFT = 3,
    COUNT,
    
    POSITIVE = 0,
    NEGATIVE = 1,

    /// <summary>
    /// Bit 0 gives the order and bit 1 gives front or side, so LEFT (3) masks to NEGATIVE and
    /// SIDE_VIEW.
    /// </summary>
    ORDER_MASK = 1,
    SIDE_VIEW = 2,
    
    FRONT_VIEW = 0,

    VIEW_MASK = 2,
}

[System.Serializable]
public enum CharacterDirection
{
    SEE_LEFT,
    SEE_RIGHT,
}

public enum FunctionGroupActionType
{
    SHOW_DOWN = 100,
    SHOW_UP = 101,
    SHOW_SPHERE = 102,

    HIDE_DOWN = 200,
    HIDE_UP = 201,
    HIDE_SPHERE = 202,

    MOVE = 300,
}
