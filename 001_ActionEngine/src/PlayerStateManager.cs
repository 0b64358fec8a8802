using System;
using UnityPromise;

/// <summary>
/// Owns the state store, sync manager and lazily created services; Initialize must run before any
/// other member.
/// </summary>
public sealed class PlayerStateManager
{
    private ISystemEventManager eventManager_;

    private PlayerStateStore stateStore_;

    private PlayerStateServiceManager serviceManager_;

    public bool HasPrepared { get; private set; }

    public PlayerStateSyncManager SyncManager { get; private set; }

    public PlayerState RootState => stateStore_.State;

    /// <summary>
    /// PlayerStateManager @initialize - 상태 저장소와 서비스 관리자를 초기화.
    /// </summary>
    public void Initialize(ISystemEventManager eventManager, PlayerStateStore stateStore, DataManager dataManager)
    {
        eventManager_ = eventManager;
        stateStore_ = stateStore;
        SyncManager = new PlayerStateSyncManager(stateStore);
        serviceManager_ = new PlayerStateServiceManager(stateStore, dataManager);
    }

    /// <summary>
    /// PlayerStateManager @get service - 요청한 상태 서비스 인스턴스를 반환.
    /// </summary>
    public T GetService<T>() where T : PlayerStateServiceBase, new() =>
        serviceManager_.GetService<T>();

    /// <summary>
    /// PlayerStateManager @prepare - 기본 상태를 보정하고 준비 이벤트를 발송.
    /// </summary>
    public Promise<object> Prepare()
    {
        // HasPrepared becomes true only after defaults are ensured and the prepared event is
        // emitted, so listeners see it still false.
        return Promise.Action(() =>
        {
            var userService = GetService<PlayerUserService>();
            userService.EnsureDefaultState();

            eventManager_.Emit<IPlayerStateEvent>(x => x.OnPlayerStatePrepared());
            HasPrepared = true;
        });
    }

    /// <summary>
    /// PlayerStateManager @clear - 저장된 상태를 초기화하고 정리 이벤트를 발송.
    /// </summary>
    public Promise<object> Clear()
    {
        // The store's update event fires before the cleared event, and HasPrepared is reset last.
        return Promise.Action(() =>
        {
            stateStore_.ClearState();
            eventManager_.Emit<IPlayerStateEvent>(x => x.OnPlayerStateCleared());
            HasPrepared = false;
        });
    }

    [Obsolete]
    public static DateTime UtcNow => DateTime.UtcNow;

    [Obsolete]
    public static DateTime ToLocalUtc(DateTime serverUtc) => serverUtc;
}
