/*
 * Common contract of an ad network: preparing and showing an ad at a location both return RSG
 * promises, and the ad's lifecycle is reported through events for opening, start, end, close,
 * clicks and availability changes. End and close events carry AdEventArgs, while opening, start
 * and click use plain EventArgs.
 */
using System;
using System.Collections.Generic;
using RSG;
using FendaDex.Ads.Common;

namespace FendaDex.Ads.Networks
{
    /// <summary>
    /// Generic interface for an ad network.
    /// </summary>
    internal interface INetwork
    {
        AdNetworkId NetworkId { get; }
        IPromise PrepareAd(AdLocation location);
        IPromise ShowAd(AdLocation location);
        /// <summary>
        /// The result is a HashSet, so each affected location appears at most once.
        /// </summary>
        HashSet<AdLocation> GetAffectedLocations(AdLocation location);

        event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged; 
        event EventHandler AdOpened;
        event EventHandler AdStarted;
        event EventHandler<AdEventArgs> AdEnded;
        event EventHandler<AdEventArgs> AdClosed;
        event EventHandler AdClicked;
    }
}
