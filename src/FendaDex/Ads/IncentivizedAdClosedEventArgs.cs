/*
 * Event data for a closed rewarded ad: the ad context and whether a reward is due.
 */
using System;

namespace FendaDex.Ads
{
    public class IncentivizedAdClosedEventArgs : EventArgs
    {
        public IncentivizedAdClosedEventArgs(AdContextKey context, bool success)
        {
            Context = context;
            // The success flag from the ad's display is exposed as GiveReward.
            GiveReward = success;
        }

        public AdContextKey Context { get; private set; }

        public bool GiveReward { get; private set; }
    }
}
