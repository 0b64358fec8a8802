// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame.ISavedGameClient): open, read and commit saved-game slots.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Only three of the plugin's saved-game client methods are declared here.
    /// </summary>
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
    }
}
