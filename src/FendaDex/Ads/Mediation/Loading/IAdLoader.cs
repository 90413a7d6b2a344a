/*
 * Loads an ad for a location by going through networks in the given order, each paired with its
 * mediation config from the dictionary, and returns an RSG promise yielding an int. Two callbacks
 * report progress for each network: one when a load is requested, and one on completion with a
 * success flag, the load time and an aborted flag.
 */
using System;
using System.Collections.Generic;
using RSG;
using FendaDex.Ads.Config;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.Mediation.Loading
{
	internal interface IAdLoader<TNetwork> where TNetwork : INetwork
	{
		IPromise<int> PrepareAd(
			Dictionary<AdNetworkId, AdNetworkMediationConfig> networksConfig,
			IEnumerable<TNetwork> networkOrder,
			AdLocation location,
			NetworkLoadRequestedCallback<TNetwork> loadRequestedCallback,
			NetworkLoadCompletedCallback<TNetwork> loadCompletedCallback);
	}

	/// <summary>
	/// The in modifier makes these delegates contravariant, so a callback written for INetwork can
	/// be passed where a more specific network type is expected.
	/// </summary>
	internal delegate void NetworkLoadRequestedCallback<in TNetwork>(TNetwork preparedNetwork, int networkIndex, AdLocation location);
	internal delegate void NetworkLoadCompletedCallback<in TNetwork>(TNetwork preparedNetwork, int networkIndex,
		bool success, TimeSpan loadTime, AdLocation location, bool aborted) where TNetwork : INetwork;
}
