// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata): a handle to one saved-game slot.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
        /// <summary>
        /// True from a successful open until the slot is committed.
        /// </summary>
        bool IsOpen { get; }

        string Filename { get; }
    }
}
