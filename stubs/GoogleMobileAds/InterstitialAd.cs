// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.InterstitialAd): plain, an ad loads at once and, when shown, closes at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public sealed class InterstitialAd
    {
        readonly string adUnitId_;
        bool loaded_;

        public InterstitialAd(string adUnitId)
        {
            adUnitId_ = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public bool IsLoaded()
        {
            return loaded_;
        }

        /// <summary>
        /// Loads at once: OnAdLoaded is raised before this returns.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded_ = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A loaded ad opens and closes at once (OnAdOpening, then OnAdClosed, before this returns)
        /// and must be loaded again before the next showing; an ad that isn't loaded shows nothing.
        /// </summary>
        public void Show()
        {
            if (!loaded_)
            {
                Debug.Log("[GoogleMobileAds] interstitial " + adUnitId_ + " is not loaded yet");
                return;
            }
            loaded_ = false;
            Debug.Log("[GoogleMobileAds] interstitial " + adUnitId_ + " shown and closed");
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}
