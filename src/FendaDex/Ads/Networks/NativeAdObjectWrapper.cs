/*
 * Wraps an AudienceNetwork NativeAd that is created with the given id.
 */
using AudienceNetwork;

namespace FendaDex.Ads.Networks
{
    internal class NativeAdObjectWrapper
    {
        public NativeAdObjectWrapper(string id)
        {
            AdObject = new NativeAd(id);
        }

        public NativeAd AdObject { get; private set; }
    }
}
