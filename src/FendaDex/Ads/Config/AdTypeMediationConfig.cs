/*
 * Holds, read-only after construction, the mediation settings per ad location, a TimeSpan for the
 * time to the first ad and an optional FirstViewConfig that stays null when the argument is left
 * out. The dictionary is stored as given, not copied.
 */
using System;
using System.Collections.Generic;

namespace FendaDex.Ads.Config
{
    internal class AdTypeMediationConfig
    {
        public AdTypeMediationConfig(IDictionary<AdLocation, AdLocationMediationConfig> locationsConfig, TimeSpan timeToFirstAd, FirstViewConfig? firstView = default(FirstViewConfig?))
        {
            this.LocationsConfig = locationsConfig;
            this.TimeToFirstAd = timeToFirstAd;
            this.FirstView = firstView;
        }

        public IDictionary<AdLocation, AdLocationMediationConfig> LocationsConfig { get; private set; }

        public TimeSpan TimeToFirstAd { get; private set; }

        public FirstViewConfig? FirstView { get; private set; }
    }
}
