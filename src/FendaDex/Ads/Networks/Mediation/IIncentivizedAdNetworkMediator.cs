/*
 * Extends the public incentivized-ad surface with registering wrappers under a mediation config,
 * listing them, an integration check and a NetworksRegistered event.
 */
namespace FendaDex.Ads.Networks.Mediation
{
    using System;
    using System.Collections.Generic;
    using Config;
    using Wrappers;

    internal interface IIncentivizedAdNetworkMediator : IIncentivizedAds
    {
        event EventHandler<IncentivizedNetworkRegistrationArgs> NetworksRegistered;
        void RegisterNetworks(IEnumerable<IIncentivizedAdNetworkWrapper> adNetworks, AdMediationConfig config);
        IEnumerable<IIncentivizedAdNetworkWrapper> GetNetworks();
        string CheckNetworkIntegration();
    }
}
