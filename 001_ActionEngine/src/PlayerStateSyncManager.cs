/*
 * Gives the game a single entry point for cloud saves of the player state: sign-in, load, apply,
 * finalize and save. Each call goes to the Android operation unless the config flag for simulated
 * sync is set. In that case the calls succeed at once and loading captures a copy of the current
 * state. A load keeps its result in loadedSyncData_, which ApplyLoadedData later writes into the
 * state store, so LoadFromCloud must finish before ApplyLoadedData.
 */
using System;
using UnityPromise;

public sealed class PlayerStateSyncManager
{
    readonly PlayerStateStore stateStore_;
    readonly PlayerStateSyncOperationBase syncOperation_;

    PlayerStateSyncData loadedSyncData_;

    public PlayerStateSyncManager(PlayerStateStore stateStore)
    {
        stateStore_ = stateStore;
        // The Android operation is created whatever the platform.
        syncOperation_ = new PlayerStateSyncOperation_Android();
    }

    bool ShouldSimulateSync
    {
        get { return GameConfig.Default.simulateCloudSync; }
    }

    public PlayerStateSyncData LoadedSyncData
    {
        get { return loadedSyncData_; }
    }

    public bool IsAuthenticated()
    {
        if (ShouldSimulateSync)
            return true;

        return syncOperation_.IsAuthenticated();
    }

    public Promise<object> TryAuthenticate()
    {
        if (ShouldSimulateSync)
            return Promise.Null();

        return syncOperation_.TryAuthenticate();
    }

    public void ApplyLoadedData()
    {
        if (ShouldSimulateSync)
            return;

        // Nothing is applied when no load ran or the cloud held nothing to use.
        if (loadedSyncData_ == null)
            return;

        // The store is cleared first so LoadState starts from empty.
        stateStore_.ClearState();
        stateStore_.LoadState(loadedSyncData_.StateSource, loadedSyncData_.Version, loadedSyncData_.AppVersion);
    }

    public Promise<object> LoadFromCloud()
    {
        // Simulated loads snapshot the current state under the id "fake"; ApplyLoadedData ignores
        // it while the flag stays on.
        if (ShouldSimulateSync)
        {
            // apply current data
            var fakeSyncData = PlayerStateSyncData.Create(stateStore_.State);
            fakeSyncData.InjectInstallId("fake");
            loadedSyncData_ = fakeSyncData;

            return Promise.Null();
        }

        return syncOperation_.LoadFromCloud()
            .Then(x => { return loadedSyncData_ = x; })
            .AsNull<PlayerStateSyncData>();
    }

    public Promise<object> FinalizeLoad()
    {
        if (ShouldSimulateSync)
            return Promise.Null();

        return syncOperation_.FinalizeLoad();
    }

    public Promise<object> SaveToCloud()
    {
        if (ShouldSimulateSync)
            return Promise.Null();

        return syncOperation_.SaveToCloud(stateStore_.State);
    }
}
