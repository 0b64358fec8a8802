using Backpack;

/// <summary>
/// Adds to the player's records (play time, cookies eaten, steps on fans...) from anywhere in the
/// game. Records of ids missing from the record data are ignored by the record service.
/// </summary>
public static class RecordManager
{
    /// <summary>
    /// While false (hint play) nothing is recorded.
    /// </summary>
    public static bool enabled = true;

    public static void Incremental(string recordId, float amount = 1f)
    {
        if (!enabled)
        {
            return;
        }

        var playerStateManager = Locator.Resolve<PlayerStateManager>();
        if (playerStateManager == null)
        {
            return;
        }

        playerStateManager.GetService<PlayerRecordService>().Increase(recordId, amount);
    }
}
