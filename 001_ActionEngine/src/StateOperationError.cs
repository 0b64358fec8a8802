/// <summary>
/// Why a player-state operation was refused, as the OpErrorCodes that StateOperationException
/// carries (shown to the player as "error.op_&lt;code&gt;").
/// </summary>
public static class StateOperationError
{
    public const int LEVEL_CLOSED = OpErrorCodes.ERROR_NON_PLAYABLE;
    public const int GATE_CLOSED = OpErrorCodes.ERROR_ILLEGAL_CONDITION;
    public const int GIFT_EXPIRED = OpErrorCodes.ERROR_ILLEGAL_CONDITION;
    public const int FULL_HOURLY_HEART = OpErrorCodes.ERROR_HEART_IS_FULL;
}
