// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdSize): plain, a banner size in dp.
namespace GoogleMobileAds.Api
{
    public sealed class AdSize
    {
        /// <summary>
        /// The standard 320x50 banner.
        /// </summary>
        public static readonly AdSize Banner = new AdSize(320, 50);

        readonly int width_;
        readonly int height_;

        public AdSize(int width, int height)
        {
            width_ = width;
            height_ = height;
        }
    }
}
