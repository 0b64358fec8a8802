/// <summary>
/// Play modes with fixed numeric values; HINT_MODE sits apart at 99.
/// </summary>
public enum PlayMode
{
    NORMAL_MODE = 0,
    OBSOLETE_BOMB_MODE = 1,
    OBSOLETE_STEP_MODE = 2,
    OBSOLETE_RESCUE_MODE = 3,
    OBSOLETE_TIME_MODE = 4,
    BOSS_MODE = 5,
    HINT_MODE = 99,
}
