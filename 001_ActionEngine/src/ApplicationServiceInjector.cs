/*
 * Registers the application-wide services in a registry, keyed by type. Inspector-assigned
 * components and the GameConfig found in the scene go in first, then plain objects created here.
 */
using Backpack;
using SocialGaming;
using SocialGaming.Facebook;
using UnityEngine;

/// <summary>
///   전역적으로 사용할 컴포넌트 형태의 서비스를 주입합니다.
/// </summary>
public sealed class ApplicationServiceInjector : ServiceInjectorBase
{
    // Singleton GameObject
    [SerializeField] private GameManager gameManager;
    [SerializeField] private ShareManager shareManager;
    [SerializeField] private WWWClient wwwClient;
    [SerializeField] private GamingService socialGamingService;
    [SerializeField] private ProfileSpriteManager profileSpriteManager;

    public override void InjectServices(ServiceRegistry registry)
    {
        #region Unity Components
        // FindObjectOfType returns the first active GameConfig in the loaded scenes, or null when
        // there is none; the result is registered and also passed to the purchase manager.
        GameConfig gameConfig = FindObjectOfType<GameConfig>();
        registry.Add<GameConfig>(gameConfig);
        registry.Add<GameManager>(gameManager);
        registry.Add<ShareManager>(shareManager);
        registry.Add<WWWClient>(wwwClient);
        registry.Add<GamingService>(socialGamingService);
        registry.Add<ProfileSpriteManager>(profileSpriteManager);
        #endregion


        #region Normal Services
        // These are created before registering because the gaming bridge, world data and player
        // state objects are also handed to constructors below, so the registered objects and the
        // ones those services hold are the same instances.
        FacebookGamingBridge gamingBridge = new FacebookGamingBridge(socialGamingService);
        PremiumChecker premiumChecker = new PremiumChecker();
        WorldDataManager worldDataManager = new WorldDataManager();
        DataManager dataManager = new DataManager();
        PlayerStateManager playerStateManager = new PlayerStateManager();
        // The bridge is registered under IGamingBridge, so lookups must use that interface type
        // rather than FacebookGamingBridge.
        registry.Add<IGamingBridge>(gamingBridge);
        registry.Add<PremiumChecker>(premiumChecker);
        registry.Add<WorldDataManager>(worldDataManager);
        registry.Add<DataManager>(dataManager);
        registry.Add<PlayerStateManager>(playerStateManager);
        registry.Add<SocialGamingMediator>(new SocialGamingMediator(gamingBridge, worldDataManager, playerStateManager));
        registry.Add<UserFeedbackManager>(new UserFeedbackManager());
        // Constructing AchievementManager here also makes it the instance behind its static
        // methods.
        registry.Add<AchievementManager>(new AchievementManager());
        registry.Add<GamePurchaseManager>(new GamePurchaseManager());
        registry.Add<IapPurchaseManager>(new IapPurchaseManager(gameManager, gameConfig));
        registry.Add<PreferencesManager>(new PreferencesManager());
        registry.Add<InterstitialAdHelper>(new InterstitialAdHelper());
        registry.Add<VideoAdHelper>(new VideoAdHelper());
        registry.Add<BannerAdHelper>(new BannerAdHelper());
        registry.Add<FullScreenAdManager>(new FullScreenAdManager());
        registry.Add<GameFullScreenAdTimer>(new GameFullScreenAdTimer());
        #endregion
    }
}
