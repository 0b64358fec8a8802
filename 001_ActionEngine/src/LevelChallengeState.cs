/// <summary>
/// Phase success flags; ALL (3) combines the FIRST and SECOND bits.
/// </summary>
[System.Flags]
public enum LevelChallengeState
{
    NONE = 0,
    FIRST_PHASE_SUCCESS = 1,
    SECOND_PHASE_SUCCESS = 2,
    ALL = 3,
}
