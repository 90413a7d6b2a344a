using System;

namespace FendaDex.Ads
{
    /// <summary>
    /// Event arguments for events that relates to a change of an ad's availability.
    /// </summary>
    public class AdAvailabilityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Raised whenever a network's ad for one context becomes available or stops being
        /// available.
        /// </summary>
        public AdAvailabilityChangedEventArgs(AdContextKey contextKey, bool available)
        {
            ContextKey = contextKey;
            Available = available;
        }

        /// <summary>
        /// Gets the key to the context of the ad changed its availability
        /// </summary>
        public AdContextKey ContextKey { get; private set; }

        /// <summary>
        /// Gets the new availability of the ad
        /// </summary>
        public bool Available { get; private set; }
    }
}
