/// <summary>
/// Groups string constants that identify records, each value being the camelCase spelling of its
/// constant's name. Because these are const fields, every user gets the literal compiled in, so a
/// changed value only reaches code rebuilt afterwards. Where these are compared with one another,
/// they must stay distinct, and at present no two constants here share a value. Several constants
/// carry doc comments stating what is counted; the rest are named only.
/// </summary>
public sealed class RecordIds
{
    public const string OUR_MEMBER_SINCE = "ourMemberSince";
    public const string TOTAL_PLAYTIME = "totalPlaytime";
    public const string USED_HEARTS = "usedHearts";

    /// <summary>
    /// Number of collected cookies
    /// </summary>
    public const string COLLECTED_COOKIES = "collectedCookies";
    public const string DEFEATED_BOSS = "defeatedBoss";
    public const string MET_BUTTERFLIES = "metButterflies";

    public const string ROTATION = "rotation";
    public const string MOVING = "moving";
    public const string STEPPED_ON_SWITCH = "steppedOnSwitch";
    public const string STEPPED_ON_ICE = "steppedOnIce"; 
    public const string STEPPED_ON_GUM = "steppedOnGum"; 
    public const string STEPPED_ON_FAN = "steppedOnFan";
    public const string STEPPED_ON_PORTAL = "steppedOnPortal";

    public const string FASTEST_LEVEL_CLEAR = "fastestLevelClear";
    public const string BEST_SCORE = "bestScore";
    public const string PRIZE_MACHINE = "prizeMachine";

    /// <summary>
    /// Number of cleared rotatory cube levels
    /// </summary>
    public const string CLEARED_LEVELS = "clearedLevels";

    /// <summary>
    /// Number of cleared cube levels
    /// </summary>
    public const string CLEARED_CUBE_LEVELS = "clearedCubeLevels";

    /// <summary>
    /// Number of received free gifts
    /// </summary>
    public const string RECEIVED_FREE_GIFTS = "receivedFreeGifts";
    public const string USED_JUMPS = "usedJumps";
    public const string USED_V_JUMPS = "usedVJumps";
    public const string USED_TELEPORTS = "usedTeleports";

    public const string SHARE = "share";

    public const string SENT_HEARTS = "sentHearts";
}
