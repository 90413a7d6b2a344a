using System.Collections.Generic;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Mediation.Ordering
{
    /// <summary>
    /// Interface for a class that manages the priority queue of Ad networks.
    /// </summary>
    internal interface INetworkQueueManager
    {
        /// <summary>
        /// Initializes the queue manager.
        /// </summary>
        /// <param name="locationConfig">The configuration of the ad locations.</param>
        void Init(IDictionary<AdLocation, AdLocationMediationConfig> locationConfig);

        /// <summary>
        /// Generates a new queue for the location.
        /// </summary>
        IList<AdNetworkId> GetNewQueue(AdLocation location);

        /// <summary>
        /// Gets the current, non-recalculating, queue for the location.
        /// </summary>
        IList<AdNetworkId> GetCurrentQueue(AdLocation location);
    }
}
