using UnityEngine;

/// <summary>
/// Build settings kept on an object of the first scene. The values are set on that object; the
/// physics tuning values have working defaults.
/// </summary>
public sealed class GameConfig : MonoBehaviour
{
    private static GameConfig default_;

    /// <summary>
    /// The config of the running app: the last one awoken, else the one found in the scene.
    /// </summary>
    public static GameConfig Default
    {
        get
        {
            if (default_ == null)
            {
                default_ = FindObjectOfType<GameConfig>();
            }
            return default_;
        }
    }

    public GameFeatures features = new GameFeatures();

    [Header("Build")]
    public string buildName = "dev";
    public int buildNumber = 0;

    [Header("Server")]
    public string serverUrl = "http://127.0.0.1:8080";
    // Where the remote logger posts its rows (RemoteLogger.Logger.TrySubmitLogs).
    public string logServerUrl = "http://127.0.0.1:8080/logs";

    [Header("Ads")]
    // Google's published test ad units, so ads never serve real inventory unless set.
    public string rewardedVideoAdUnitId = "ca-app-pub-3940256099942544/5224354917";
    public string interstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712";
    public string bannerAdUnitId = "ca-app-pub-3940256099942544/6300978111";

    [Header("Links")]
    public string appDownloadLink = string.Empty;
    public string appReviewLink = string.Empty;
    public string facebookAppLink = string.Empty;
    public string facebookAppPreviewImage = string.Empty;

    [Header("Development")]
    public bool showCheatButton = false;
    public bool showWatermark = false;
    public bool printLogs = false;
    public bool disableIntro = false;
    public bool playAnyLevel = false;
    public bool playBGM = true;
    public bool useInputInterface = false;
    public bool simulateCloudSync = false;
    public bool makeAllProductsConsumable = false;
    public bool boundsTrackerForTestAutomation = false;

    [Header("Physics")]
    // Units per second squared; negative pulls down.
    public float gravity = -30f;
    // Cells a fan lifts the character.
    public int fanPlatformFlyDistance = 3;
    // The hover center sits this far above the fan's lift height.
    public float fanForceAirHeight = 0.1f;
    // Half height of the band around the hover center where the character can be steered.
    public float fanForceAirMargin = 0.3f;
    // Falling faster than this (more negative) takes the steering away.
    public float fanForceControllableFallSpeed = -2f;
    public float fanForceJumpSpeed = 12f;

    private void Awake()
    {
        default_ = this;
    }

    private void OnDestroy()
    {
        if (default_ == this)
        {
            default_ = null;
        }
    }

    public string GetBuildVersion()
    {
        return Application.version;
    }

    public string GetAppDownloadLink()
    {
        return appDownloadLink;
    }

    public string GetAppReviewLink()
    {
        return appReviewLink;
    }
}
