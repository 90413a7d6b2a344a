/*
 * Tracks, for each ad placement, the set of networks reported as having an ad ready.
 * SetAdAvailability adds or removes a network in a placement's set and logs the change, and both
 * HasAvailableAd overloads read that set; all three reach it through EnsureLocation.
 */
using System.Collections.Generic;

namespace FendaDex.Ads
{
    internal class AdNetworkAvailabilityMonitor : IAdNetworkAvailabilityMonitor
    {
        private readonly Dictionary<AdLocation, HashSet<AdNetworkId>> availabilityByLocation = 
            new Dictionary<AdLocation, HashSet<AdNetworkId>>(5);

        public bool HasAvailableAd(AdLocation actualLocation, AdNetworkId networkId)
        {
            HashSet<AdNetworkId> availabilityByNetwork = EnsureLocation(actualLocation);
            return availabilityByNetwork.Contains(networkId);
        }

        public bool HasAvailableAd(AdLocation actualLocation)
        {
            HashSet<AdNetworkId> availabilityByNetwork = EnsureLocation(actualLocation);
            // After networks A and B are set available and A is then set unavailable, the set is
            // {B}, so a Count of 1 gives true.
            return availabilityByNetwork.Count > 0;
        }

        public void SetAdAvailability(AdNetworkId networkId, AdLocation actualLocation, bool available)
        {
            HashSet<AdNetworkId> availabilityByNetwork = EnsureLocation(actualLocation);
            // Repeating a state leaves the set unchanged, but the message is still logged.
            if (available)
            {
                availabilityByNetwork.Add(networkId);
                this.Log("Network {0} available for placement {1}", networkId, actualLocation);
            }
            else
            {
                availabilityByNetwork.Remove(networkId);
                this.Log("Network {0} is not available for placement {1}", networkId, actualLocation);
            }
        }

        private HashSet<AdNetworkId> EnsureLocation(AdLocation actualLocation)
        {
            return availabilityByLocation.Ensure(actualLocation, () => new HashSet<AdNetworkId>());
        }
    }
}
