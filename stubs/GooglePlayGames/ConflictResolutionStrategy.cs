// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy): which copy wins when two saves of one slot differ.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
    }
}
