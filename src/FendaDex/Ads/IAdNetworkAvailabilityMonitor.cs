/*
 * Contract for tracking ad availability by location. One overload checks a single network, the
 * other checks the location across networks.
 */
namespace FendaDex.Ads
{
    internal interface IAdNetworkAvailabilityMonitor
    {
        bool HasAvailableAd(AdLocation actualLocation, AdNetworkId networkId);
        bool HasAvailableAd(AdLocation actualLocation);
        void SetAdAvailability(AdNetworkId networkId, AdLocation actualLocation, bool available);
    }
}
