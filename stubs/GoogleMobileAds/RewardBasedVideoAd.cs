// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.RewardBasedVideoAd): plain, a video loads at once and, when shown, reports its reward, then closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public sealed class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance_ = new RewardBasedVideoAd();

        string adUnitId_;
        bool loaded_;

        RewardBasedVideoAd()
        {
        }

        /// <summary>
        /// The one rewarded video ad of the app.
        /// </summary>
        public static RewardBasedVideoAd Instance
        {
            get { return instance_; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return loaded_;
        }

        /// <summary>
        /// Loads at once: OnAdLoaded is raised before this returns.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            adUnitId_ = adUnitId;
            loaded_ = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A loaded video is watched to the end at once, before this returns: OnAdOpening,
        /// OnAdStarted, OnAdRewarded, then OnAdClosed. It must be loaded again
        /// before the next showing; a video that isn't loaded shows nothing.
        /// </summary>
        public void Show()
        {
            if (!loaded_)
            {
                Debug.Log("[GoogleMobileAds] rewarded video is not loaded yet");
                return;
            }
            loaded_ = false;
            Debug.Log("[GoogleMobileAds] rewarded video " + adUnitId_ + " watched");
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward());
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}
