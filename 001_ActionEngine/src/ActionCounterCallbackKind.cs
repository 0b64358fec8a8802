/// <summary>
/// Message ids that the status displays listen to on the action counters: EVENT is message 0 (a
/// counter's ON_UPDATE, ON_CHANGE or ON_RESET), EVENT_EX message 1 (the second message of counters
/// that have one, e.g. OverallScoreActionCounter.ON_UPDATE, RescueActionCounter.ON_UPDATE).
/// </summary>
public enum ActionCounterCallbackKind
{
    EVENT = 0,
    EVENT_EX = 1,
}
