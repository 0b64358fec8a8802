/*
 * Abstract contract each platform implements for cloud saves: sign-in checks, loading a
 * PlayerStateSyncData, finalizing a load and saving a PlayerState, all returning promises.
 */
using UnityPromise;

public abstract class PlayerStateSyncOperationBase
{
    public abstract bool IsAuthenticated();
    public abstract Promise<object> TryAuthenticate();
    public abstract Promise<object> TryDeauthenticate();
    public abstract Promise<PlayerStateSyncData> LoadFromCloud();
    public abstract Promise<object> FinalizeLoad();
    public abstract Promise<object> SaveToCloud(PlayerState state);
}
