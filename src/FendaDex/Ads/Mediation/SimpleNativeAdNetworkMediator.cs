/*
 * Tracks which native ad networks have an ad ready at each location and shows one from the first
 * network that does. RegisterNetworks stores wrappers by id, attaches two handlers to each
 * network's availability event, and builds per-location configs limited to registered networks.
 * One handler forwards every change through AdAvailabilityChanged; the other records it in the
 * availability monitor. HasAvailableAd and ShowAd query that monitor after mapping an unconfigured
 * location to AdLocation.Default.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using UnityEngine;

namespace FendaDex.Ads.Mediation
{
	internal class SimpleNativeAdNetworkMediator : INativeAdNetworkMediator, INativeAds
	{
		private Dictionary<AdNetworkId, INativeAdNetworkWrapper>
			networksById;
			
		private Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>
			networksConfigsByLocation;
			
		private Dictionary<AdNetworkId, AdTypeMediationConfig>
			configsByNetworkID;
			
		/// <summary>
		/// Availability per network and location, written only from the networks' availability
		/// events.
		/// </summary>
		private readonly AdNetworkAvailabilityMonitor
			availabilityMonitor;
			
		
		private IAdsAnalytics analytics;

		public event EventHandler<AdAvailabilityChangedEventArgs>
			AdAvailabilityChanged;
		public SimpleNativeAdNetworkMediator(IAdsAnalytics analytics)
		{
			networksConfigsByLocation = new Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>();
			availabilityMonitor = new AdNetworkAvailabilityMonitor();
			networksById = new Dictionary<AdNetworkId, INativeAdNetworkWrapper>();
			this.analytics = analytics;
		}

		public void RegisterNetworks(IEnumerable<INativeAdNetworkWrapper> networks, AdTypeMediationConfig config)
		{
			this.Log("Register networks.");
			networks.ThrowIfNull(nameof(networks));
			config.ThrowIfNull(nameof(config));
			config.LocationsConfig.ThrowIfNull("config.LocationsConfig");

			foreach (var network in networks)
			{
				FenleLix.Log("Register: " + (string)network.NetworkId);
				// Dictionary.Add throws on a duplicate network id, so the same network cannot be
				// registered twice.
				this.RegisterNetwork(network, config);
				var localNetworkId = network.NetworkId;
				// Subscribed after RegisterNetwork's forwarding handler, so AdAvailabilityChanged
				// listeners run before the monitor records the change. The filter check reads
				// networksConfigsByLocation when the event fires; until the location loop below
				// has run, every location counts as unconfigured and the change is recorded.
				network.NativeAdAvailabilityChanged += (sender, e) =>
				{
					// A network left out of a location's filter does not serve there.
					if (!networksConfigsByLocation.TryGetValue(e.Location, out var locationNetworks) || locationNetworks.ContainsKey(localNetworkId))
					{
						availabilityMonitor.SetAdAvailability(localNetworkId, e.Location, e.Available);
					}
				};
			}



			foreach (var locationConfig in config.LocationsConfig)
			{
				AdLocation location = locationConfig.Key;
				AdLocationMediationConfig locationConfigvalue = locationConfig.Value;
				Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks = new Dictionary<AdNetworkId, AdNetworkMediationConfig>();
				foreach (var networkFilter in locationConfigvalue.NetworkFilter)
				{
					INativeAdNetworkWrapper wrapper;
					if (!this.networksById.TryGetValue(networkFilter.Key, out wrapper))
					{
						this.LogError("Non-existent network in placement filter: " + (string)networkFilter.Key);
					}
					else
					{
						currentLocationNetworks[networkFilter.Key] = networkFilter.Value;
					}
				}
				// Add throws if a location is already present, for example on a second
				// RegisterNetworks call.
				networksConfigsByLocation.Add(location, currentLocationNetworks);
			}

		}

		public bool HasAvailableAd(AdLocation gameLocation)
		{
			var location = this.GetActualLocation(gameLocation);
			return availabilityMonitor.HasAvailableAd(location);
		}

		public TPNativeAd ShowAd(AdLocation gameLocation, TPNativeAd adPrefab, Transform adParent)
		{
			// Networks are tried in networksById enumeration order, not by a configured priority;
			// the first one with an ad available at the resolved location wins.
			foreach (var network in networksById.Values)
			{
				var location = this.GetActualLocation(gameLocation);

				if (availabilityMonitor.HasAvailableAd(location, network.NetworkId))
				{
					var createdAd = network.ShowAd(location, adPrefab, adParent);
					// After its ad is created, the serving network is asked to prepare another for
					// the same location.
					network.PrepareAd(location);
					return createdAd;
				}
			}

			// Null when no network has an ad available, including when none are registered.
			return null;
		}

		public IEnumerable<INativeAdNetworkWrapper> GetNativeNetworkWrappers()
		{
			return networksById?.Values;
		}

		private void RegisterNetwork(INativeAdNetworkWrapper network, AdTypeMediationConfig config)
		{
			this.networksById.Add(network.NetworkId, network);
			network.NativeAdAvailabilityChanged += (sender, args) => { this.OnNetworkAdAvailabilityChanged((string)network.NetworkId, args); };
		}

		private void OnNetworkAdAvailabilityChanged(string networkId, AdAvailabilityChangedEventArgs args)
		{
			this.Log("ad availability changed. Network: {0} Placement: {1} Available: {2}", networkId, args.Location.Name, args.Available);
			this.AdAvailabilityChanged?.Invoke(this, args);
		}

		/// <summary>
		/// A location counts as configured once RegisterNetworks has added it, even with an empty
		/// network set.
		/// </summary>
		private AdLocation GetActualLocation(AdLocation gameLocation)
		{
			var location = gameLocation;
			if (!networksConfigsByLocation.ContainsKey(gameLocation))
			{
				this.Log("No ad network configured for location {0}. Using default instead.", gameLocation.Name);
				location = AdLocation.Default;
			}

			return location;
		}
	}
}
