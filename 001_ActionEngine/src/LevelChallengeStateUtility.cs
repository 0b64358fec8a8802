/// <summary>
/// Maps a zero-based phase index to its success flag: 0 gives FIRST_PHASE_SUCCESS, 1 gives
/// SECOND_PHASE_SUCCESS, and any other index gives NONE.
/// </summary>
public static class LevelChallengeStateUtility
{
    public static LevelChallengeState GetPhaseSuccessFlag(int phaseIndex)
    {
        if (phaseIndex == 0)
            return LevelChallengeState.FIRST_PHASE_SUCCESS;
        if (phaseIndex == 1)
            return LevelChallengeState.SECOND_PHASE_SUCCESS;

        return LevelChallengeState.NONE;
    }
}
