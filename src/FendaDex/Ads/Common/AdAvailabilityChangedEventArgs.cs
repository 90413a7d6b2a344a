/*
 * Event data pairing an ad location with whether an ad is now available there.
 */
namespace FendaDex.Ads.Common
{
    public class AdAvailabilityChangedEventArgs : AdEventArgs
    {
        public AdAvailabilityChangedEventArgs(AdLocation location, bool available)
            : base(location)
        {
            Available = available;
        }

        public bool Available { get; private set; }
    }
}
