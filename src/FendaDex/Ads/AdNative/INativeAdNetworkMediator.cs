/*
 * Internal native-ad mediator built on the public native API: it registers network wrappers
 * together with their mediation config and exposes them again.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.AdNative
{
    internal interface INativeAdNetworkMediator : INativeAds
    {
        void RegisterNetworks(IEnumerable<INativeAdNetworkWrapper> networks, AdTypeMediationConfig config);
        IEnumerable<INativeAdNetworkWrapper> GetNativeNetworkWrappers();
    }
}
