/*
 * Holds one Audience Network native ad, created once from a placement id and exposed read-only.
 */
using AudienceNetwork;

namespace FendaDex.Ads.AdNative
{
    class NativeAdObjectWrapper
    {
        public NativeAdObjectWrapper(string id)
        {
            AdObject = new NativeAd(id);
        }

        public NativeAd AdObject { get; private set; }
    }
}
