/// <summary>
/// LevelChallengeStateUtility's helpers called on the phase index itself.
/// </summary>
public static class LevelChallengeStateExtensions
{
    public static LevelChallengeState GetPhaseSuccessFlag(this int phaseIndex)
    {
        return LevelChallengeStateUtility.GetPhaseSuccessFlag(phaseIndex);
    }
}
