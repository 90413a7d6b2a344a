/*
 * Carries the location of a closed rewarded ad and whether to grant the reward (the constructor's
 * success flag), both set once at construction.
 */
using System;
using FendaDex.Ads.Common;

namespace FendaDex.Ads.AdRewarded
{
    internal class RewardedAdClosedEventArgs : EventArgs
    {
        public RewardedAdClosedEventArgs(AdLocation location, bool success)
        {
            Location = location;
            GiveReward = success;
        }

        public AdLocation Location { get; private set; }

        public bool GiveReward { get; private set; }
    }
}
