/*
 * Orders configured locations by ascending InitialLoadPriority, so the lowest value comes first.
 */
namespace FendaDex.Ads.Mediation.Ordering
{
    using System.Collections.Generic;
    using System.Linq;
    using Config;

    internal class LocationQueueManager : ILocationQueueManager
    {
        private List<AdLocation> locationPriorityQueue;

        public LocationQueueManager()
        {
        }

        public void Init(IDictionary<AdLocation, AdLocationMediationConfig> config)
        {
            Extensions.ThrowIfNull(config, "config");

            // OrderBy is stable, so locations with equal priority keep the dictionary's
            // enumeration order.
            this.locationPriorityQueue = config.Keys
                .OrderBy(location => config[location].InitialLoadPriority)
                .ToList();
        }

        /// <summary>
        /// Returns null before Init. Otherwise it returns the stored list itself, not a copy.
        /// </summary>
        public IList<AdLocation> GetLocationPriority()
        {
            return this.locationPriorityQueue;
        }
    }
}
