/*
 * Implements cloud sync on top of Google Play Games saved games, using one slot named "data".
 * Loading opens that slot, reads its bytes and decodes them into PlayerStateSyncData. The result
 * is null when the slot is empty or was written by this same install, so only another device's
 * save is returned. Saving opens the same slot and commits the encoded current state along with
 * metadata for the total play time. Open, read and commit failures reject the promise with a
 * message.
 */
using System;
using UnityPromise;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public sealed class PlayerStateSyncOperation_Android : PlayerStateSyncOperationBase
{
    public override bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public override Promise<object> TryAuthenticate()
    {
        return new Promise<object>((resolve, reject) =>
        {
            // The promise settles only inside this callback.
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                    resolve(null);
                else
                    reject("Failed to authenticate");
            });
        });
    }

    public override Promise<object> TryDeauthenticate()
    {
        return Promise.Null();
    }

    public override Promise<PlayerStateSyncData> LoadFromCloud()
    {
        var savedGame = PlayGamesPlatform.Instance.SavedGame;
        return new Promise<PlayerStateSyncData>((resolve, reject) =>
        {
            // When copies of the slot conflict, the one with the longest playtime is kept.
            savedGame.OpenWithAutomaticConflictResolution("data", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    reject("Failed to open file");
                    return;
                }

                savedGame.ReadBinaryData(game, (ret, data) =>
                {
                    if (ret != SavedGameRequestStatus.Success)
                    {
                        reject("Failed to read file");
                        return;
                    }

                    // An empty slot is a normal case, meaning no cloud data yet, and resolves to
                    // null.
                    if (data == null || data.Length <= 0)
                    {
                        resolve(null);
                        return;
                    }

                    PlayerStateSyncData syncData = null;
                    // Decoding errors are caught so they reject the promise below instead of
                    // throwing inside the callback.
                    try
                    {
                        syncData = PlayerStateSyncData.Deserialize(data);
                    }
                    catch (Exception)
                    {
                    }

                    if (syncData == null)
                    {
                        reject("Failed to deserialize file");
                        return;
                    }

                    var sameInstall = (syncData.InstallId == PlayerStateSyncData.GetCurrentInstallId());
                    // A save made by this install holds nothing new to apply, so it resolves to
                    // null.
                    if (sameInstall)
                        resolve(null);
                    else
                        resolve(syncData);
                });
            });
        });
    }

    public override Promise<object> FinalizeLoad()
    {
        return Promise.Null();
    }

    public override Promise<object> SaveToCloud(PlayerState state)
    {
        var savedGame = PlayGamesPlatform.Instance.SavedGame;
        return new Promise<object>((resolve, reject) =>
        {
            savedGame.OpenWithAutomaticConflictResolution("data", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    reject("Failed to open file");
                    return;
                }

                // The state is encoded only after the slot opens, so the saved creation time
                // matches the commit.
                var data = PlayerStateSyncData.Create(state).ToSerializable();

                // gametime set
                var playTimeRecord = state.GetRecord("totalPlaytime");
                var metadataUpdate = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedDescription("Saved Game at " + DateTime.Now)
                    .WithUpdatedPlayedTime(TimeSpan.FromSeconds(playTimeRecord.value))
                    .Build();

                savedGame.CommitUpdate(game, metadataUpdate, data, (commitStatus, _game) =>
                {
                    if (commitStatus != SavedGameRequestStatus.Success)
                    {
                        reject("Failed to commit update");
                        return;
                    }

                    // Resolves only after the commit callback reports success.
                    resolve(null);
                });
            });
        });
    }
}
