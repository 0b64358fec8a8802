using System;

/// <summary>
/// Where the game reports what happens, for analytics. Each call raises the matching event, and
/// whoever subscribed (GameManager forwards them to the remote logger and analytics) handles it;
/// with no subscriber a call does nothing.
/// </summary>
public static class LogMediator
{
    public enum Progression
    {
        START,
        COMPLETE,
        FAIL,
        // The same values, under the names GameManager compares with.
        Complete = COMPLETE,
        Fail = FAIL,
    }

    public static event Action<string, string, object, string> OnLogEvent;
    public static event Action<Progression, string, int, string, int> OnLogProgression;
    public static event Action<int, string, string> OnLogTransaction;

    public static void LogEvent(string category, string action, object value = null, string label = null)
    {
        var handler = OnLogEvent;
        if (handler != null)
        {
            handler(category, action, value, label);
        }
    }

    /// <summary>
    /// phase may be null for the level as a whole.
    /// </summary>
    public static void LogProgression(Progression type, string category, int level, string phase, int score)
    {
        var handler = OnLogProgression;
        if (handler != null)
        {
            handler(type, category, level, phase, score);
        }
    }

    /// <summary>
    /// cents is the price in US cents.
    /// </summary>
    public static void LogTransaction(int cents, string itemId, string cartType)
    {
        var handler = OnLogTransaction;
        if (handler != null)
        {
            handler(cents, itemId, cartType);
        }
    }
}
