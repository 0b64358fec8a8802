/// <summary>
/// Cloud save failures, as the OpErrorCodes that StateOperationException carries.
/// </summary>
public static class StateErrorCode
{
    public const int Unauthenticated = OpErrorCodes.CLOUD_SAVE_NO_AUTH;
    public const int FailedToWrite = OpErrorCodes.CLOUD_SAVE_SAVE_ERROR;
}
