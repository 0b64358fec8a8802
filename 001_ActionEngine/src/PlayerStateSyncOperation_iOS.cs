/*
 * Implements cloud sync through the CloudSave plugin, where each install writes its own save named
 * after its install id. Loading lists all saves, keeps the newest copy per name and reports those
 * conflicts, then picks the newest save from another install. The full loaded list is kept in
 * loadedGames_ so FinalizeLoad can delete the other installs' saves after the caller has used the
 * data. Saving writes the current state under this install's id. Loads and saves reject with an
 * Unauthenticated error when not signed in.
 */
using System;
using System.Collections.Generic;
using UnityPromise;
using CloudSave;

public sealed class PlayerStateSyncOperation_iOS : PlayerStateSyncOperationBase
{
    /// <summary>
    /// Set only by a load that found saves; DeleteUnusedGames reads it and then clears it.
    /// </summary>
    SavedGame[] loadedGames_;

    public override bool IsAuthenticated()
    {
        return CloudSavePlugin.IsAuthenticated();
    }

    public override Promise<object> TryAuthenticate()
    {
        return new Promise<object>((resolve, reject) => {
            CloudSavePlugin.Authenticate((error) => {
                if (error != null)
                    reject(error);
                else
                    resolve(null);
            });
        });
    }

    public override Promise<object> TryDeauthenticate()
    {
        return Promise.Null();
    }

    public override Promise<PlayerStateSyncData> LoadFromCloud()
    {
        if (!CloudSavePlugin.IsAuthenticated())
            return Promise.Reject<PlayerStateSyncData>(StateOperationException.Create(StateErrorCode.Unauthenticated));

        return new Promise<PlayerStateSyncData>((resolve, reject) => {
            CloudSavePlugin.Load((savedGames) => {
                // No saves at all is a normal first-run case and resolves to null.
                if (savedGames == null || savedGames.Length == 0)
                {
                    resolve(null);
                    return;
                }

                try
                {
                    var resolvedGames = FindAndResolveConflictGames(savedGames);

                    // find last game
                    var selected = SelectLastCloudSyncData(resolvedGames);

                    // The raw list, duplicates included, is kept so FinalizeLoad covers every name
                    // seen.
                    loadedGames_ = savedGames;
                    resolve(selected);
                }
                catch (Exception)
                {
                    // Errors from conflict handling or decoding reject the promise; loadedGames_
                    // stays unchanged.
                    reject("something wrong");
                }

            }, (error) => {
                reject(error);
            });
        });
    }

    public override Promise<object> FinalizeLoad()
    {
        // Must follow LoadFromCloud, because only that call fills loadedGames_.
        return DeleteUnusedGames();
    }

    public override Promise<object> SaveToCloud(PlayerState state)
    {
        if (!CloudSavePlugin.IsAuthenticated())
            return Promise.Reject<object>(StateOperationException.Create(StateErrorCode.Unauthenticated));

        return new Promise<object>((resolve, reject) => {
            try
            {
                var id = PlayerStateSyncData.GetCurrentInstallId();
                var data = PlayerStateSyncData.Create(state).ToSerializable();
                // Saving under the install id keeps one save per install, which DeleteUnusedGames
                // depends on.
                CloudSavePlugin.Save(id, data, (error) => {
                    if (error != null)
                        reject(StateOperationException.Create(StateErrorCode.FailedToWrite));
                    else
                        resolve(null);
                });
            }
            catch (Exception)
            {
                reject(StateOperationException.Create(StateErrorCode.FailedToWrite));
            }
        });
    }

    /// <summary>
    /// Keeps one save per name, the one with the latest modification time. Example: name A at times
    /// 1, 3 and 2 keeps the copy at 3, with a count of 3. A later copy with an equal time replaces
    /// the earlier one.
    /// </summary>
    List<SavedGame> FindAndResolveConflictGames(SavedGame[] savedGames)
    {
        // find games + resolve conflict
        var result = new List<CloudSave.SavedGame>();
        var countByName = new Dictionary<string, int>();
        var selectedByName = new Dictionary<string, CloudSave.SavedGame>();
        for (int i = 0; i < savedGames.Length; i++)
        {
            var game = savedGames[i];
            var name = game.name;

            var count = countByName.GetValue(name, 0);
            countByName[name] = count + 1;

            if (count == 0)
            {
                // The first save seen for a name is kept until a newer one appears.
                selectedByName[name] = game;
            }
            else
            {
                var prevSelected = selectedByName[name];
                if (prevSelected.modificationDate_utc > game.modificationDate_utc)
                    continue;

                // replace
                selectedByName[name] = game;
            }
        }

        foreach (var item in countByName)
        {
            var name = item.Key;
            var count = item.Value;
            var selected = selectedByName[name];
            result.Add(selected);

            // if conflict occured, report conflict resolution
            if (count <= 1)
                continue;

            // Conflicts are reported only for names seen more than once; the result of the call is
            // ignored.
            CloudSavePlugin.ResolveConflicts(name, selected.data, (x) => { });
        }

        return result;
    }

    /// <summary>
    /// Skips this install's own save and picks the newest of the rest, with ties going to the later
    /// item in the list. Returns null when only this install's save exists.
    /// </summary>
    PlayerStateSyncData SelectLastCloudSyncData(List<SavedGame> savedGames)
    {
        var currentInstallId = PlayerStateSyncData.GetCurrentInstallId();
        SavedGame matchedGame = null;
        for (int i = 0; i < savedGames.Count; i++)
        {
            var game = savedGames[i];
            if (game.name == currentInstallId)
                continue;

            if (matchedGame == null || game.modificationDate_utc >= matchedGame.modificationDate_utc)
                matchedGame = game;
        }

        if (matchedGame == null)
            return null;

        var state = PlayerStateSyncData.Deserialize(matchedGame.data);
        // A save under another name that still carries this install's id is treated as this
        // install's own and is not applied.
        if (state.InstallId == currentInstallId)
            return null;

        return state;
    }

    /// <summary>
    /// Deletes every distinct save name from the last load except this install's own. Deletion
    /// results are ignored and the promise resolves right away, without waiting for the deletes to
    /// finish.
    /// </summary>
    Promise<object> DeleteUnusedGames()
    {
        if (loadedGames_ == null || loadedGames_.Length <= 0)
            return Promise.Null();

        return new Promise<object>((resolve, reject) => {
            var currentInstallId = PlayerStateSyncData.GetCurrentInstallId();
            var targetIdSet = new HashSet<string>();
            for(int i = 0; i < loadedGames_.Length; i++)
            {
                var savedGame = loadedGames_[i];
                if (savedGame.name == currentInstallId)
                    continue;

                if (!targetIdSet.Contains(savedGame.name))
                    targetIdSet.Add(savedGame.name);
            }

            foreach (var deleteId in targetIdSet)
            {
                CloudSavePlugin.Delete(deleteId, (x) => { });
            }

            // Cleared so a second FinalizeLoad does not send the deletes again.
            loadedGames_ = null;
            resolve(null);
        });
    }
}
