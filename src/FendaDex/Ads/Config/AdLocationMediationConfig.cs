using System.Collections.Generic;
using System.Linq;

namespace FendaDex.Ads.Config
{
    /// <summary>
    /// Mediation settings of one location: the networks allowed there with their settings, the
    /// show cut-off, the load order and timers, and an optional cap. The network filter is the
    /// dictionary passed in; it is trimmed in place once the networks are built.
    /// </summary>
    internal class AdLocationMediationConfig
    {
        public AdLocationMediationConfig(Dictionary<AdNetworkId, AdNetworkMediationConfig> networkFilter,
            double cutOffInSeconds, int initialLoadPriority, double timeToFirstLoad, double loadCutOffTimer,
            AdCapParameters? cap)
        {
            NetworkFilter = networkFilter;
            CutOffInSeconds = cutOffInSeconds;
            InitialLoadPriority = initialLoadPriority;
            TimeToFirstLoad = timeToFirstLoad;
            LoadCutOffTimer = loadCutOffTimer;
            Cap = cap;
        }

        public Dictionary<AdNetworkId, AdNetworkMediationConfig> NetworkFilter { get; private set; }

        public double CutOffInSeconds { get; private set; }

        public int InitialLoadPriority { get; private set; }

        public double TimeToFirstLoad { get; private set; }

        public double LoadCutOffTimer { get; private set; }

        public AdCapParameters? Cap { get; private set; }

        public override string ToString()
        {
            var networks = NetworkFilter == null
                ? string.Empty
                : string.Join(", ", NetworkFilter.Select(pair => pair.Key + " " + pair.Value));
            var cap = Cap.HasValue ? Cap.Value.Amount + " per " + Cap.Value.Period.TotalHours + " h" : "none";
            return "networks [" + networks + "], cutOff " + CutOffInSeconds + " s, initialLoadPriority "
                + InitialLoadPriority + ", timeToFirstLoad " + TimeToFirstLoad + " s, loadCutOff "
                + LoadCutOffTimer + " s, cap " + cap;
        }
    }
}
