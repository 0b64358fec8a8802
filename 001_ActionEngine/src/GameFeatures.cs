using System;

/// <summary>
/// Build features read through GameConfig.features. A free (social) build keeps isPremium off;
/// only a paid build sets it.
/// </summary>
[Serializable]
public sealed class GameFeatures
{
    /// <summary>
    /// A paid build: no ads and premium from the start. Off in the free build, where premium comes
    /// only from the bought premium upgrade.
    /// </summary>
    public bool isPremium = false;

    public bool useSocialGaming = true;
    public bool leaderboard = true;
    public bool heart = true;
    public bool showPlayerPin = true;
    public bool freeCubesForRewardVideo = true;

    /// <summary>
    /// Used while the player has not chosen a language.
    /// </summary>
    public LocaleLang defaultLanguage = LocaleLang.LANG_ENGLISH;

    /// <summary>
    /// Upper bound for the last playable world level; the world data caps it further.
    /// </summary>
    public int lastPlayableLevel = 9999;
}
