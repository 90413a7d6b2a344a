/*
 * Manages preloading for one ad type across a set of networks. Init supplies the ad type, config,
 * networks and load criteria, all marked NotNull, and Shutdown is its counterpart.
 * TryGetNetworkWithAvailableAd follows the Try pattern and gives the backfill index and chosen
 * network through out parameters, while ScheduleLoadAffectedLocation takes a location plus the
 * network that was selected.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.Mediation.Loading
{
    internal interface IPreLoadManager<TNetwork> where TNetwork : INetwork
    {
        event EventHandler<AdAvailabilityChangedEventArgs> AvailabilityChanged;

        void Init(AdType adType, 
            [NotNull] AdTypeMediationConfig config,
            [NotNull] ICollection<TNetwork> adNetworks,
            [NotNull] IList<ILoadAdCriterion> loadAdCriteria);

        void Shutdown();

        bool TryGetNetworkWithAvailableAd(AdLocation location, out int backfillIndex, out TNetwork selectedNetwork);

        void ScheduleLoadAffectedLocation(AdLocation location, INetwork selectedNetwork);
    }
}
