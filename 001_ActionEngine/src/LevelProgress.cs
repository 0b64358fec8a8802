/// <summary>
/// Level progress: CLOSED (zero, the default), OPENED, then COMPLETED.
/// </summary>
public enum LevelProgress
{
    CLOSED = 0,
    OPENED,
    COMPLETED,
}
