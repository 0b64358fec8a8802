/*
 * Drives the shared rewarded video object from the Google Mobile Ads library. Callers pass
 * callbacks to LoadRewardedVideo and ShowRewardedVideo; they are stored in fields, run once by the
 * matching ad event and then cleared. Initialize must run first: it stores the request manager and
 * ad unit id, attaches the event handlers and can start the first load. A load in flight blocks
 * new loads until the loaded or failed event arrives, and closing the ad starts another load when
 * reloadOnClose is set.
 */
using System;
using GoogleMobileAds.Api;

public sealed class VideoAdHelper
{
    #region methods
    RewardBasedVideoAd videoAdInst_ = null;
    AdRequestManager requestManager_ = null;
    string adUnitId_ = null;
    bool init_ = false;
    bool isLoading_ = false;

    Action onAdFailedToLoad_;
    Action onAdLoaded_;
    Action<Reward> onAdRewarded_;
    Action onAdClosed_;
    Action onAdStarted_;

    public bool IsLoaded
    {
        get
        {
            return videoAdInst_.IsLoaded();
        }
    }

	public bool reloadOnClose = true;

    public VideoAdHelper()
    {
        // RewardBasedVideoAd.Instance is the library's single shared object, so every
        // VideoAdHelper drives the same ad.
        videoAdInst_ = RewardBasedVideoAd.Instance;
    }

    public void Initialize(AdRequestManager requestManager, string adUnitId, bool loadVideoNow = true)
    {
        // Repeated calls return early, so the handlers are attached only once and the first
        // settings stay in use.
        if (init_ == true)
        {
            return;
        }
        init_ = true;

        if (adUnitId.HasValue() == false)
        {
            throw new Exception("adUnitId must be a meaningful id");
        }

        requestManager_ = requestManager;
        adUnitId_ = adUnitId;

        AttachListeners();

        if (loadVideoNow == true)
        {
            LoadRewardedVideo();
        }
    }

    void AttachListeners()
    {
        videoAdInst_.OnAdClosed += VideoAdInst__OnAdClosed;
        videoAdInst_.OnAdFailedToLoad += VideoAdInst__OnAdFailedToLoad;
        videoAdInst_.OnAdLeavingApplication += VideoAdInst__OnAdLeavingApplication;
        videoAdInst_.OnAdLoaded += VideoAdInst__OnAdLoaded;
        videoAdInst_.OnAdOpening += VideoAdInst__OnAdOpening;
        videoAdInst_.OnAdRewarded += VideoAdInst__OnAdRewarded;
        videoAdInst_.OnAdStarted += VideoAdInst__OnAdStarted;
    }

    /// <summary>
    /// The close callback runs before it is cleared, so it fires once per show; the reload that
    /// follows uses no callbacks.
    /// </summary>
    void VideoAdInst__OnAdClosed(object sender, EventArgs e)
    {
        if (onAdClosed_ != null)
        {
            onAdClosed_();
        }
        onAdClosed_ = null;
		if (this.reloadOnClose)
		{
			LoadRewardedVideo();
		}
    }
    void VideoAdInst__OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        if (onAdFailedToLoad_ != null)
        {
            onAdFailedToLoad_();
        }
        onAdFailedToLoad_ = null;
        isLoading_ = false;
    }
    void VideoAdInst__OnAdLeavingApplication(object sender, EventArgs e)
    {
    }
    void VideoAdInst__OnAdLoaded(object sender, EventArgs e)
    {
        if (onAdLoaded_ != null)
        {
            onAdLoaded_();
        }
        onAdLoaded_ = null;
        isLoading_ = false;
    }
    void VideoAdInst__OnAdOpening(object sender, EventArgs e)
    {
    }
    void VideoAdInst__OnAdRewarded(object sender, Reward e)
    {
        if (onAdRewarded_ != null)
        {
            onAdRewarded_(e);
        }
        onAdRewarded_ = null;
    }
    void VideoAdInst__OnAdStarted(object sender, EventArgs e)
    {
        if (onAdStarted_ != null)
        {
            onAdStarted_();
        }
        onAdStarted_ = null;
    }

    public void LoadRewardedVideo(Action onSuccess = null, Action onFailure = null)
    {
        if (isLoading_ == true || init_ == false)
        {
            if (onFailure != null)
            {
                onFailure();
            }
            return;
        }

        // Each load replaces the stored load callbacks, so the loaded or failed event runs only
        // those of the latest request.
        isLoading_ = true;
        onAdLoaded_ = onSuccess;
        onAdFailedToLoad_ = onFailure;

        AdRequest request = requestManager_.MakeRequest();
        videoAdInst_.LoadAd(request, adUnitId_);
    }

    public void ShowRewardedVideo(Action<Reward> onRewarded, Action onFailure, Action onStarted = null, Action onClosed = null)
    {
        // When nothing is loaded, onFailure runs immediately and a fresh load starts; the show
        // callbacks are not stored in that case.
        if (IsLoaded == false || init_ == false)
        {
            if (onFailure != null)
            {
                onFailure();
            }

            LoadRewardedVideo();
            return;
        }

        onAdStarted_ = onStarted;
        onAdRewarded_ = onRewarded;
        onAdClosed_ = onClosed;
        videoAdInst_.Show();
    }
    #endregion
}
