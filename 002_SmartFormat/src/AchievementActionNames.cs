/// <summary>
/// Holds string constants that name actions, so callers refer to each action by a compile-time name
/// instead of repeating the literal. Because these are const fields, each value is copied into any
/// code that uses it when that code is compiled, so changing a value only takes effect in code
/// rebuilt afterwards.
/// </summary>
public sealed class AchievementActionNames
{
    public const string WORLD_CLEAR_A_ACTION = "WorldClearAAction";
    public const string WORLD_PERFECT_CLEAR_A_ACTION = "WorldPerfectClearAAction";
    public const string COLLECT_STAR_A_ACTION = "CollectStarAAction";
    public const string ROTATE_A_ACTION = "RotateAAction";
    public const string COLLECT_TROPHY_A_ACTION = "CollectTrophyAAction";
    public const string ROTATION_DISTANCE_A_ACTION = "RotationDistanceAAction";
    public const string SEND_HEART_A_ACTION = "SendHeartAAction";
    public const string RECEIVE_HEART_A_ACTION = "ReceiveHeartAAction";
    /// <summary>
    /// The two constants with a double underscore map to values that start with "Server_", while
    /// the other values all end in "AAction".
    /// </summary>
    public const string SERVER__PRIZE_MACHINE = "Server_PrizeMachine";
    public const string FREE_GIFT_A_ACTION = "FreeGiftAAction";
    public const string SERVER__CUBE_LEVEL_CLEAR = "Server_CubeLevelClear";
    public const string SERVER__BOSS_LEVEL_CLEAR = "Server_BossLevelClear";

    public const string HEART_REQUEST_A_ACTION = "HeartRequestAAction";

    public const string V_JUMPER_A_ACTION = "VJumperAAction";
    public const string H_JUMPER_A_ACTION = "HJumperAAction";
    public const string TELEPORTER_A_ACTION = "TeleporterAAction";
    public const string FRIEND_BEATER_A_ACTION = "FriendBeaterAAction";
}
