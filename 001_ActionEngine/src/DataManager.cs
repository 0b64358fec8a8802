/*
 * Loads the packed data sheet from Resources, unpacks it with MessagePack into a dictionary and
 * hands it to data providers. Providers are created lazily, one per provider type, and cached.
 * Each provider is refreshed with the premium flag when it is created, and all cached providers
 * are refreshed again whenever the premium checker raises its update event. Initialize must run
 * before GetProvider, since creating a provider reads both the data sheet and the premium checker.
 */
using System;
using System.Collections.Generic;
using MiniMessagePack;
using UnityEngine;

public sealed class DataManager
{
    private Dictionary<string, object> datasheet_;
    private readonly Dictionary<Type, DataProviderBase> providers_ = new Dictionary<Type, DataProviderBase>();

    private PremiumChecker premiumChecker_;

    public Dictionary<string, object> Datasheet
    {
        get
        {
            return datasheet_;
        }
    }

    public void Initialize(PremiumChecker premiumChecker)
    {
        var dataAsset = Resources.Load<TextAsset>("Packed/Datasheet");
        var packed = MsgPack.EncUnpack(dataAsset.bytes) as Dictionary<string, object>;
        datasheet_ = packed;
        premiumChecker_ = premiumChecker;
        premiumChecker_.OnPremiumUpdate += PremiumChecker__OnUpgradedToPremium;
    }

    private void PremiumChecker__OnUpgradedToPremium()
    {
        RefreshAllProviders();
        // 이미 생성된 Provider라면 refresh합니다.
    }
    private void RefreshAllProviders()
    {
        bool isPremiumVersion = premiumChecker_.IsPremiumVersion;
        foreach (KeyValuePair<Type, DataProviderBase> provider in providers_)
        {
            DataProviderBase value = provider.Value;
            value.RefreshData(isPremiumVersion);
        }
    }

    public T GetProvider<T>() where T : DataProviderBase, new()
    {
        Type type = typeof(T);

        // 기존에 등록된 것을 찾고,
        DataProviderBase provider = null;
        // Cached instances are returned as they are; only the first request for a type runs
        // Initialize and RefreshData.
        if (providers_.TryGetValue(type, out provider) == true)
        {
            return (T)provider;
        }

        // 없다면 새로 추가한다는 관념으로 제네릭을 이해합시다.
        provider = new T();
        provider.Initialize(Datasheet);
        provider.RefreshData(premiumChecker_.IsPremiumVersion);
        providers_.Add(type, provider);

        return (T)provider;
    }
}

public abstract class DataProviderBase
{
    protected DataProviderBase()
    {
    }

    protected Dictionary<string, object> Datasheet { get; private set; }

    /// <summary>
    /// Stores the shared data sheet and then calls OnInitialize, so subclasses can already read
    /// Datasheet there.
    /// </summary>
    public void Initialize(Dictionary<string, object> datasheet)
    {
        Datasheet = datasheet;
        OnInitialize();
    }

    protected virtual void OnInitialize()
    {
    }

    /// <summary>
    /// 구매 등으로 변경될 수 있는 데이터를 새로고침할 때 호출됩니다.
    /// </summary>
    /// <param name="isPremiumVersion"></param>
    public abstract void RefreshData(bool isPremiumVersion);
}
