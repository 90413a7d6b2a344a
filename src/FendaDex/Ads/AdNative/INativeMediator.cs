/*
 * Declares the contract for a native ad mediator. Beyond the INativeAds operations, it accepts a
 * set of native networks with one type-wide mediation config and returns the registered networks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FendaDex.Ads.Common;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.AdNative
{
    /// <summary>
    /// Mediates ads from different <see cref="INativeNetwork"/>s.
    /// </summary>
    internal interface INativeMediator : INativeAds
    {
        void RegisterNetworks(IEnumerable<INativeNetwork> networks, AdTypeMediationConfig config);
        IEnumerable<INativeNetwork> GetNativeNetworkWrappers();
    }

}
