/// <summary>
/// Base for player state services. It gives subclasses the shared store, root state and data
/// manager, and calls OnStoreUpdated whenever the store raises OnUpdate.
/// </summary>
public abstract class PlayerStateServiceBase
{
    protected PlayerState RootState => StateStore.State;

    protected PlayerStateServiceManager ServiceManager { get; private set; }

    protected PlayerStateStore StateStore => ServiceManager.StateStore;

    protected DataManager DataManager => ServiceManager.DataManager;

    /// <summary>
    /// PlayerStateServiceBase @initialize - 서비스 초기화와 상태 변화 구독 시작.
    /// </summary>
    internal void Initialize(PlayerStateServiceManager serviceManager)
    {
        // ServiceManager is set before OnInitialize runs, so subclasses can already use RootState,
        // DataManager and other services there.
        ServiceManager = serviceManager;
        serviceManager.StateStore.OnUpdate += OnStoreUpdated;
        OnInitialize();
    }

    protected abstract void OnInitialize();

    protected virtual void OnStoreUpdated() { }
}
