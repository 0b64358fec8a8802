/*
 * Boots the game's shared services from a Unity MonoBehaviour and keeps app-wide hooks running for
 * its lifetime. Awake resolves every manager from Locator, then runs the Setup steps in a fixed
 * order, because later steps read what earlier ones built: loaded preferences feed sound, locale
 * and the premium checker, the premium checker feeds world data and the data manager, and player
 * state plus the datasheet feed the purchase managers. At runtime it forwards LogMediator events
 * to the remote logger and GameAnalytics, saves state on pause and quit, sends the back key to
 * open popups before a default action, and relays system events through one registry.
 */
using System;
using System.Collections.Generic;
using Backpack;
using CloudSave;
using DG.Tweening;
using GameAnalyticsSDK;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PuppyJobQueue;
using SocialGaming;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPromise;

/// <summary>
/// As ISystemEventManager, anything holding this instance can Listen for and Emit ISystemEvent
/// calls; PlayerStateManager receives it in SetupDataAndPlayerState.
/// </summary>
public sealed class GameManager : MonoBehaviour, ISystemEventManager
{
    /// <summary>
    /// Must be assigned in the inspector, because SetupExceptionHandler uses it during Awake.
    /// </summary>
    [SerializeField]
    private ExceptionScreen exceptionScreen;

    private GameConfig gameConfig_;
    private GamingService gamingService_;
    private IGamingBridge gamingBridge_;
    private AchievementManager achievementManager_;
    private PreferencesManager preferencesManager_;
    private GamePurchaseManager gamePurchaseManager_;
    private IapPurchaseManager iapPurchaseManager_;
    private PlayerStateManager playerStateManager_;
    private DataManager dataManager_;
    private UserFeedbackManager userFeedbackManager_;
    private PremiumChecker premiumChecker_;
    private WorldDataManager worldDataManager_;
    private InterstitialAdHelper interstitialAdHelper_;
    private VideoAdHelper videoAdHelper_;
    private BannerAdHelper bannerAdHelper_;
    private FullScreenAdManager fullScreenAdManager_;
    private GameFullScreenAdTimer gameFullScreenAdTimer_;

    /// <summary>
    /// Created in SetupDataAndPlayerState; SavePersistentStates writes through it, so saving must
    /// not happen before Awake has finished.
    /// </summary>
    private PlayerStateStore stateStore_;
    /// <summary>
    /// The same processor instance is handed to both the game-currency and the IAP purchase
    /// manager.
    /// </summary>
    private UnifiedPurchaseProcessor purchaseProcessor_;
    private Action backDefaultAction_;
    /// <summary>
    /// Starts enabled; RunBackDefaultAction checks this flag before it looks at the action.
    /// </summary>
    private bool backDefaultActionEnabled_ = true;
    private readonly EventInterfaceRegistry<ISystemEvent> eventRegistry_ = new EventInterfaceRegistry<ISystemEvent>();

    /// <summary>
    /// Raised first in SavePersistentStates so subscribers can copy in-memory state into the stores
    /// before they are written.
    /// </summary>
    public event Action OnBeforeSavePersistentStates;

    private void Awake()
    {
        gameConfig_ = Locator.Resolve<GameConfig>();
        gamingService_ = Locator.Resolve<GamingService>();
        gamingBridge_ = Locator.Resolve<IGamingBridge>();
        achievementManager_ = Locator.Resolve<AchievementManager>();
        preferencesManager_ = Locator.Resolve<PreferencesManager>();
        gamePurchaseManager_ = Locator.Resolve<GamePurchaseManager>();
        iapPurchaseManager_ = Locator.Resolve<IapPurchaseManager>();
        playerStateManager_ = Locator.Resolve<PlayerStateManager>();
        dataManager_ = Locator.Resolve<DataManager>();
        userFeedbackManager_ = Locator.Resolve<UserFeedbackManager>();
        premiumChecker_ = Locator.Resolve<PremiumChecker>();
        worldDataManager_ = Locator.Resolve<WorldDataManager>();
        interstitialAdHelper_ = Locator.Resolve<InterstitialAdHelper>();
        videoAdHelper_ = Locator.Resolve<VideoAdHelper>();
        bannerAdHelper_ = Locator.Resolve<BannerAdHelper>();
        fullScreenAdManager_ = Locator.Resolve<FullScreenAdManager>();
        gameFullScreenAdTimer_ = Locator.Resolve<GameFullScreenAdTimer>();

        // Preferences are created and loaded before the sound, locale and premium checker steps
        // read SettingsPref and MiscPref from them.
        SetupInput();
        SetupExceptionHandler();
        SetupJobQueue();
        SetupSocialGaming();
        SetupPreferences();
        SetupSoundPlayers();
        SetupActionAndTweens();
        SetupApplicationTweaks();
        SetupLocale();
        SetupPremiumChecker();
        SetupWorldData();
        SetupDataAndPlayerState();
        SetupPlatformPlugins();
        SetupUserFeedbackManager();
        SetupPurchaseManagers();
        SetupLogger();
        SetupAdManagers();
    }

    private void SetupInput()
    {
        // Init always runs, but the bridge is only installed, and Update only pumps
        // InputInterface, when useInputInterface is set.
        InputInterface.Init();
        if (gameConfig_.useInputInterface)
        {
            EvledorInput.SetInputBridge(new InputInterfaceBridge());
        }
    }

    private void SetupExceptionHandler()
    {
        exceptionScreen.RegisterHandler();
    }

    private void SetupJobQueue()
    {
        JobQueue.Initialize();
    }

    private void SetupSocialGaming()
    {
        // Server URL and build version are set before any later step can talk to the gaming
        // service.
        gamingService_.SetServerUrl(gameConfig_.serverUrl);
        gamingService_.SetAppVersion(gameConfig_.GetBuildVersion());
    }

    /// <summary>
    /// Caches each formatted string value so its MD5 is computed once; entries stay for the life of
    /// this object.
    /// </summary>
    private readonly Dictionary<string, string> formattedLogValues_ = new Dictionary<string, string>();

    /// <summary>
    /// The remote logger always gets the raw value; only the GameAnalytics design event id is
    /// flattened into a colon-joined string.
    /// </summary>
    private void LogMediator_OnLogEvent(string category, string action, object value, string label)
    {
        RemoteLogger.Logger.Instance.LogEvent(category, action, value, label);

        var gaAction = default(string);

        // Null and dictionary values add no suffix: ("app", "start", null) becomes "app:start",
        // while a number 3 gives "app:start:3" through string concatenation.
        if (value == null || value is Dictionary<string, object>)
        {
            gaAction = category + ":" + action;
        }
        else if (value is string)
        {
            gaAction = category + ":" + action + ":" + FormatLogValueForGameAnalytics((string)value);
        }
        else
        {
            gaAction = category + ":" + action + ":" + value;
        }

        Events.GA_Design.NewEvent(gaAction);
    }

    private string FormatLogValueForGameAnalytics(string value)
    {
        var result = default(string);

        if (formattedLogValues_.TryGetValue(value, out result))
        {
            return result;
        }

        // The first four bytes of the value's MD5, so the same value gets the same suffix in every run.
        var hash = BitConverter.ToInt32(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)), 0);
        var str = value;

        // Keeps only the last 21 characters, so a 30-character value loses its first 9.
        if (str.Length > 21)
        {
            str = str.Substring(str.Length - 21);
        }

        // The hash is a signed int, so a value with hash 255 yields "abc.FF" for "abc", and a
        // negative hash prints as eight hex digits in two's complement.
        result = string.Format("{0}.{1:X}", str, hash);
        formattedLogValues_.Add(value, result);

        return result;
    }

    private void LogMediator_OnLogProgression(LogMediator.Progression type, string category, int level, string phase, int score)
    {
        // Start is the fallback for every progression type other than Complete and Fail.
        var gaType = GAProgressionStatus.Start;

        if (type == LogMediator.Progression.Complete)
        {
            gaType = GAProgressionStatus.Complete;
        }
        else if (type == LogMediator.Progression.Fail)
        {
            gaType = GAProgressionStatus.Fail;
        }

        Events.GA_Progression.NewEvent(gaType, category, level.ToString(), phase, score);
    }

    private void LogMediator_OnLogTransaction(int cents, string itemId, string cartType)
    {
        // One transaction goes to the remote logger as a dictionary and to GameAnalytics as a
        // business event in USD cents.
        RemoteLogger.Logger.Instance.LogEvent("transaction", "transaction", new Dictionary<string, object> {{"cents", cents}, {"item_id", itemId}, {"cart_type", cartType}});
        Events.GA_Business.NewEvent("USD", cents, "items", itemId, cartType);
    }

    /// <summary>
    /// Assigned in SetupPlatformPlugins; OnApplicationSuspend calls RefreshAll on it.
    /// </summary>
    public PushNotifications PushNotifications { get; private set; }

    private void SetupPreferences()
    {
        preferencesManager_.CreatePref<SettingsPref>();
        preferencesManager_.CreatePref<MiscPref>();
        preferencesManager_.CreatePref<PlayerStatePref>();
        preferencesManager_.LoadPrefs();
    }

    private void SetupSoundPlayers()
    {
        // The lambdas read preferences on every check, so changing a sound setting takes effect
        // without running setup again; BGM also requires playBGM in the config.
        SoundPlayer.playPredicate = () => preferencesManager_.GetPref<SettingsPref>().PlaySound;
        BGMPlayer.playPredicate = () => gameConfig_.playBGM && preferencesManager_.GetPref<SettingsPref>().PlayBgm;
    }

    private void SetupActionAndTweens()
    {
        // The scene instance is preloaded here for the first scene and again in OnLevelWasLoaded
        // for each scene loaded later.
        ActionEngine.AE.PreloadForeverInstance();
        ActionEngine.AE.PreloadSceneInstance();
        ActionEngine.AE.PreallocateAll(250);

        ActionEngine.Easings.SetOvershoot(0.7f);

        DOTween.Init();

        ActionConverter.Initialize();
        ActionExtensions.RegisterAll();
    }

    private void SetupApplicationTweaks()
    {
        // framerate
        Application.targetFrameRate = 60;

        // avoid screen dimming
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // downscale resolution on high-dpi screens
        if (ShouldResizeResolution())
        {
            var screenWidth = Screen.width;
            var screenHeight = Screen.height;

            // Shrinks both sides to 75 percent in fullscreen, so 1440x2560 becomes 1080x1920; the
            // int cast truncates any fraction.
            Screen.SetResolution((int)(screenWidth * 0.75f), (int)(screenHeight * 0.75f), true);
        }
    }

    private static bool ShouldResizeResolution()
    {
        var screenDpi = Screen.dpi;

        // A screen reporting exactly 200 dpi is already downscaled.
        return screenDpi >= 200;
    }

    private void SetupLocale()
    {
        var defaultLang = gameConfig_.features.defaultLanguage;
        // The configured default language is passed as an int and the stored result is cast back
        // to LocaleLang.
        var lang = (LocaleLang)preferencesManager_.GetPref<SettingsPref>().GetLanguage((int)defaultLang);

        Locale.Instance.SetLang(lang);
    }

    private void SetupPremiumChecker()
    {
        premiumChecker_.Initialize(gameConfig_.features, preferencesManager_.GetPref<MiscPref>());
    }

    private void SetupWorldData()
    {
        worldDataManager_.Initialize(premiumChecker_, gameConfig_.features.lastPlayableLevel);
    }

    private void SetupDataAndPlayerState()
    {
        // Wraps the PlayerStatePref that SetupPreferences already loaded, and reads saved state
        // from disk before any manager uses the store.
        stateStore_ = new PlayerStateStore(preferencesManager_.GetPref<PlayerStatePref>());
        stateStore_.LoadFromDisk();

        dataManager_.Initialize(premiumChecker_);
        // Order matters: the data manager is ready before the player state manager takes it, and
        // achievements take both.
        playerStateManager_.Initialize(this, stateStore_, dataManager_);
        achievementManager_.Initialize(playerStateManager_, dataManager_);

        dataManager_.GetProvider<LevelLimitDataProvider>();
    }

    private void SetupPlatformPlugins()
    {
        // Appetize
        AppetizerPlugin.AppetizerPlugin.Initiailize();

        // OneSignal
        PushNotifications = new PushNotifications(playerStateManager_);
        // Notifications are cleared at startup and refreshed again on every suspend.
        PushNotifications.ClearAll();

        CloudSavePlugin.Initialize();

        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();
        OneSignal.SendTag("version", gameConfig_.GetBuildVersion());
        OneSignal.SendTag("build_name", gameConfig_.buildName);
        OneSignal.SendTag("game_type", gameConfig_.features.isPremium ? "paid" : "social");

        // Google Play Games
        var config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        // The client must be initialized with the saved-games configuration before Activate
        // installs it.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = gameConfig_.printLogs;
        PlayGamesPlatform.Activate();
    }

    private void SetupUserFeedbackManager()
    {
        userFeedbackManager_.Initialize(new UserFeedbackHelper());
    }

    private void SetupPurchaseManagers()
    {
        purchaseProcessor_ = new UnifiedPurchaseProcessor();

        // Reads datasheet sections and the player's services, so it must run after
        // SetupDataAndPlayerState.
        gamePurchaseManager_.Initialize(this, dataManager_, purchaseProcessor_, playerStateManager_, (Dictionary<string, object>)dataManager_.Datasheet.GetDictionary("GameProductData"));
        iapPurchaseManager_.Initialize(purchaseProcessor_, (Dictionary<string, object>)dataManager_.Datasheet.GetDictionary("IapProductData"));
    }

    private void SetupLogger()
    {
        // The logger exists before the LogMediator handlers are attached, and Start's "app start"
        // event fires after Awake, so it reaches both sinks.
        RemoteLogger.Logger.Instance = new RemoteLogger.Logger(new RemoteLogger.FileLogRepository(), gameConfig_.logServerUrl, Locator.Resolve<WWWClient>());
        LogMediator.OnLogEvent += LogMediator_OnLogEvent;
        LogMediator.OnLogProgression += LogMediator_OnLogProgression;
        LogMediator.OnLogTransaction += LogMediator_OnLogTransaction;
    }

    private void SetupAdManagers()
    {
        // All three ad helpers share one request manager.
        var adRequestManager = new AdRequestManager();

        videoAdHelper_.Initialize(adRequestManager, gameConfig_.rewardedVideoAdUnitId, true);
        interstitialAdHelper_.Initialize(adRequestManager, gameConfig_.interstitialAdUnitId, true);
        bannerAdHelper_.Initialize(adRequestManager, gameConfig_.bannerAdUnitId);
        fullScreenAdManager_.Initialize();
        gameFullScreenAdTimer_.Initialize();
    }

    private void Start()
    {
        LogMediator.LogEvent("app", "start");

        // This custom dimension matches the game_type tag sent in SetupPlatformPlugins.
        GameAnalytics.SetCustomDimension01(gameConfig_.features.isPremium ? "paid" : "social");
    }

    private void OnLevelWasLoaded()
    {
        ActionEngine.AE.PreloadSceneInstance();
    }

    public void Listen<T>(T listener) where T : ISystemEvent
    {
        eventRegistry_.Register(listener);
    }

    public void Unlisten<T>(T listener) where T : ISystemEvent
    {
        eventRegistry_.Unregister(listener);
    }

    public void Emit<T>(Action<T> handler) where T : ISystemEvent
    {
        eventRegistry_.Emit(handler);
    }

    private void OnApplicationPause(bool pause)
    {
        // Pausing logs, saves with a cloud upload and refreshes notifications; resuming first
        // tries to submit stored logs, then logs the resume.
        if (pause)
        {
            LogMediator.LogEvent("app", "pause");

            OnApplicationSuspend(true);
        }
        else
        {
            RemoteLogger.Logger.Instance.TrySubmitLogs();

            LogMediator.LogEvent("app", "resume");
        }
    }

    private void OnApplicationQuit()
    {
        LogMediator.LogEvent("app", "quit");

        // Quitting saves locally only, without a cloud upload.
        OnApplicationSuspend(false);
    }

    private void OnApplicationSuspend(bool saveToCloud)
    {
        SavePersistentStates(saveToCloud);

        PushNotifications.RefreshAll();
    }

    public void SavePersistentStates(bool saveToCloud = true)
    {
        // The null check covers the case where nothing has subscribed.
        if (OnBeforeSavePersistentStates != null)
        {
            OnBeforeSavePersistentStates();
        }

        // The state store is copied into prefs before prefs are saved and flushed, otherwise the
        // written prefs would miss the latest player state.
        stateStore_.SaveToPrefs();
        preferencesManager_.SavePrefs();
        preferencesManager_.Flush();

        // Defaults to true; quitting and GamePurchaseManager pass false.
        if (saveToCloud)
        {
            RequestSaveToCloud();
        }
    }

    private void RequestSaveToCloud()
    {
        // No cloud save is requested while LoginScene is active; elsewhere the sync promise is
        // started and not awaited.
        if (SceneManager.GetActiveScene().name == "LoginScene")
        {
            return;
        }

        playerStateManager_.SyncManager.SaveToCloud().Run();
    }

    private void ProcessGlobalKey()
    {
        // The back key is only read while EvledorInputManager is enabled; in Unity, Escape is also
        // the Android back button.
        if (SingletonBehaviour<EvledorInputManager>.instance.GetEnabled())
        {
            if (EvledorInput.GetKeyDown(KeyCode.Escape))
            {
                ProcessBackKey();
            }
        }
    }

    public void SetBackDefaultAction(Action backDefaultAction)
    {
        backDefaultAction_ = backDefaultAction;
    }

    public void SetBackDefaultActionEnabled(bool enabled)
    {
        backDefaultActionEnabled_ = enabled;
    }

    public void RunBackDefaultAction()
    {
        if (!backDefaultActionEnabled_)
        {
            return;
        }

        // A null action makes the back key do nothing once popups are closed.
        if (backDefaultAction_ != null)
        {
            backDefaultAction_();
        }
    }

    public void AskQuitProgram()
    {
        // The game quits only when OK is pressed; cancel just closes the popup.
        Popup<MessagePopup, MessagePopupProp>
            .Create()
            .AsNegative()
            .WithCancelButton()
            .SetMessage(Locale.Text("popup.exit_game_msg"))
            .SetOnOk(() => Application.Quit())
            .Open();
    }

    private void ProcessBackKey()
    {
        var overlayPopupSystem = PopupSystems.Overlay;

        // Each press closes one popup, overlay popups before default ones; the default action runs
        // only when neither system has an open popup.
        if ((overlayPopupSystem != null) && overlayPopupSystem.IsOpenPopupExists())
        {
            overlayPopupSystem.PopPopup();
            return;
        }

        if (PopupSystem.Default.IsOpenPopupExists())
        {
            PopupSystem.Default.PopPopup();
            return;
        }

        RunBackDefaultAction();
    }

    public static string screenRatio
    {
        get
        {
            return "1.77";
        }
    }

    private void Update()
    {
        // Matches the flag checked in SetupInput; the back key is then polled every frame.
        if (gameConfig_.useInputInterface)
        {
            InputInterface.Update();
        }

        ProcessGlobalKey();
    }
}
