namespace FendaDex.Ads.Networks
{
    using Config;
    using System.Collections.Generic;

    /// <summary>
    /// The interface for an native ad mediation.
    /// </summary>
    internal interface INativeAdNetworkMediator : INativeAds
    {
        /// <summary>
        /// The mediator chooses among these wrappers according to the config.
        /// </summary>
        void RegisterNetworks(IEnumerable<INativeAdNetworkWrapper> networks, AdMediationConfig config);

        IEnumerable<INativeAdNetworkWrapper> GetNativeNetworkWrappers();
    }
}
