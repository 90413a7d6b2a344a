namespace FendaDex.Ads.Networks
{
    using System.Collections.Generic;
    using FendaDex.Ads.Networks.Mediation;
    using FendaDex.Ads.Networks.Wrappers;
    using UnityEngine;

    /// <summary>
    /// Interface for new Factory pattern design of how we will interact with ad networks
    /// Other classes includes FendaDex.Ads.Config.IAdConfigProvider
    ///                        FendaDex.Ads.Networks.INativeAdNetworkMediator
    ///                        FendaDex.Ads.Networks.INativeAdNetworkWrapper
    /// </summary>
    internal interface IAdNetworkFactory
    {
        AdNetworkWrappers GetNetworks(IDictionary<string, Dictionary<string, string>> networkSpecificConfigs);
    }

    /// <summary>
    /// The wrappers a factory returns, grouped by ad type, ready for the mediators.
    /// </summary>
    internal struct AdNetworkWrappers
    {
        public IEnumerable<IIncentivizedAdNetworkWrapper> IncentivizedWrappers;
        public IEnumerable<INativeAdNetworkWrapper> NativeWrappers;
    }
}
