// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdRequest): plain, a request carries its test device ids.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public sealed class AdRequest
    {
        readonly List<string> testDevices_;

        AdRequest(List<string> testDevices)
        {
            testDevices_ = testDevices;
        }

        public sealed class Builder
        {
            readonly List<string> testDevices_ = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices_.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(testDevices_));
            }
        }
    }
}
