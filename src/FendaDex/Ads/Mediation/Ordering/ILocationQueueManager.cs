using System.Collections.Generic;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Mediation.Ordering
{
    /// <summary>
    /// Interface for a class that manages the priority queue of all locations.
    /// </summary>
    internal interface ILocationQueueManager
    {
        /// <summary>
        /// Initializes the location queue.
        /// </summary>
        void Init(IDictionary<AdLocation, AdLocationMediationConfig> config);

        /// <summary>
        /// Gets the current list of locations, sorted by priority.
        /// This list contains all locations mentioned in the config file.
        /// </summary>
        IList<AdLocation> GetLocationPriority();
    }
}
