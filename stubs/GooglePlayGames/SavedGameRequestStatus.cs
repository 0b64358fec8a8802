// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus): how a saved-game request ended.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4,
    }
}
