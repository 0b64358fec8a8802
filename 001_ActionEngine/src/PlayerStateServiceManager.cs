using System;
using System.Collections.Generic;

/// <summary>
/// Creates player state services on demand, one per concrete type. It also hands each service the
/// shared store and data manager through its Initialize call.
/// </summary>
public sealed class PlayerStateServiceManager
{
    public PlayerStateStore StateStore { get; private set; }

    public DataManager DataManager { get; private set; }

    private readonly Dictionary<Type, PlayerStateServiceBase> services_ =
        new Dictionary<Type, PlayerStateServiceBase>();

    public PlayerStateServiceManager(
        PlayerStateStore stateStore,
        DataManager dataManager)
    {
        StateStore = stateStore;
        DataManager = dataManager;
    }

    /// <summary>
    /// PlayerStateServiceManager @get service - 서비스가 없으면 생성 후 캐시하여 반환.
    /// </summary>
    public T GetService<T>()
        where T : PlayerStateServiceBase, new()
    {
        var type = typeof(T);
        PlayerStateServiceBase service = null;
        services_.TryGetValue(type, out service);

        if (service == null)
        {
            service = new T();
            // The service is cached before Initialize runs. A service whose OnInitialize requests
            // its own type therefore gets the same instance instead of creating another one.
            services_.Add(type, service);
            service.Initialize(this);
        }

        return (T)service;
    }
}
