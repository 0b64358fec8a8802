// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.BannerView): plain, a banner that loads at once and is only marked shown or hidden; nothing is drawn.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public sealed class BannerView
    {
        readonly string adUnitId_;

        /// <summary>
        /// Like the real banner, it is shown as soon as it is created, until Hide is called.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            adUnitId_ = adUnitId;
            IsShown = true;
        }

        /// <summary>
        /// Whether the banner would be on screen now.
        /// </summary>
        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[GoogleMobileAds] banner " + adUnitId_ + " loaded");
        }

        public void Show()
        {
            IsShown = true;
        }

        public void Hide()
        {
            IsShown = false;
        }
    }
}
