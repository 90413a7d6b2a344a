/*
 * Event data carrying the ad location an event refers to, fixed at construction.
 */
using System;

namespace FendaDex.Ads.Common
{
    public class AdEventArgs : EventArgs
    {
        public AdEventArgs(AdLocation location)
        {
            Location = location;
        }

        public AdLocation Location { get; private set; }
    }
}
