// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdSize): plain, a banner size; nothing is drawn, so it holds nothing.
namespace GoogleMobileAds.Api
{
    public sealed class AdSize
    {
        /// <summary>
        /// The standard 320x50 banner.
        /// </summary>
        public static readonly AdSize Banner = new AdSize();

        AdSize()
        {
        }
    }
}
