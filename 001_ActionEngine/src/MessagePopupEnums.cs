/*
 * Message popup options: an extra panel, a positive or negative type, and an icon, each with NONE
 * as zero.
 */
using UnityEngine;
using UnityEngine.UI;

public enum MessagePopupPanel
{
    NONE,
    PREMIUM_PANEL,
}

public enum MessagePopupType
{
    NONE = 0,
    POSITIVE = 1,
    NEGATIVE = 2,
}

public enum MessagePopupIcon
{
    NONE = 0,
    HEART_ZERO = 1,
    HEART_FULL = 2,
    JEWEL_ZERO = 3,
    JEWEL_FULL = 4,
    CUBE_LEVEL = 5,
}
