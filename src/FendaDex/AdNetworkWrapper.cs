/*
 * Declares a parameterless condition delegate that returns a bool, and a factory contract that
 * builds network wrappers from per-network configuration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FendaDex
{
    public delegate bool ConditionCheckCallback();
}

namespace FendaDex.Ads
{
    internal interface IAdNetworkFactory
    {
        AdNetworkWrappers GetNetworks(IDictionary<AdNetworkId, Config.AdNetworkParameters> networkSpecificConfigs);
    }
}
