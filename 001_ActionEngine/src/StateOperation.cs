/// <summary>
/// Refused operations named by what was tried, as the OpErrorCodes that StateOperationException
/// carries.
/// </summary>
public static class StateOperation
{
    /// <summary>
    /// Claiming an achievement that is not achieved yet or already claimed.
    /// </summary>
    public const int Achievement = OpErrorCodes.ERROR_ILLEGAL_CONDITION;
}
