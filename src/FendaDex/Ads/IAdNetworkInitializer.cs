/*
 * Builds ad network wrappers from per-network configuration, given the user's consent flag.
 */
using System.Collections.Generic;

namespace FendaDex.Ads
{
    internal interface IAdNetworkInitializer
    {
        AdNetworkWrappers Initialize(IDictionary<AdNetworkId, Config.AdNetworkParameters> networkSpecificConfigs, bool hasConsented);
    }
}
