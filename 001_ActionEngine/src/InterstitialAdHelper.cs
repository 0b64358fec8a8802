/*
 * Manages one interstitial ad. Initialize creates it once and can start loading, LoadAd sends a
 * request unless one is already in flight, and ShowAd shows a loaded ad or starts loading instead.
 * The loaded and failed events clear the in-flight flag, and closing the ad starts the next load
 * when reloadOnClose is set.
 */
using System;
using GoogleMobileAds.Api;

public sealed class InterstitialAdHelper
{
    AdRequestManager requestManager_ = null;
    InterstitialAd adInst_ = null;
    bool init_ = false;
    bool isLoading_ = false;

	public bool reloadOnClose = true;

    public void Initialize(AdRequestManager requestManager, string adUnitId, bool loadAdNow = true)
    {
        // Later calls return without effect, so the first ad unit id and request manager stay in
        // use.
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
        adInst_ = new InterstitialAd(adUnitId);
        AttachListeners();
        
        if (loadAdNow == true)
        {
            LoadAd();
        }
    }

    void AttachListeners()
    {
        adInst_.OnAdClosed += VideoAdInst__OnAdClosed;
        adInst_.OnAdFailedToLoad += VideoAdInst__OnAdFailedToLoad;
        adInst_.OnAdLoaded += VideoAdInst__OnAdLoaded;
    }

	void VideoAdInst__OnAdClosed(object sender, EventArgs e)
	{
		if (this.reloadOnClose)
		{
			LoadAd();
		}
	}
    void VideoAdInst__OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        isLoading_ = false;
    }
    void VideoAdInst__OnAdLoaded(object sender, EventArgs e)
    {
        isLoading_ = false;
    }

    public void LoadAd(Action onSuccess = null, Action onFailure = null)
    {
        // onFailure runs right away when a load is already in flight or the helper has not been
        // initialized.
        if (isLoading_ == true || init_ == false)
        {
            if (onFailure != null)
            {
                onFailure();
            }
            return;
        }

        isLoading_ = true;

        AdRequest request = requestManager_.MakeRequest();
        adInst_.LoadAd(request);
    }

    public void ShowAd()
    {
        if (adInst_.IsLoaded() == false || init_ == false)
        {
            LoadAd();
            return;
        }

        adInst_.Show();
    }
}
