/*
 * Picks one of several registered banner ad networks to show at a game location and counts the
 * impressions. Init registers networks by id and, for each location, keeps only the filter entries
 * whose network is registered. It then seeds that location's queue generator with those entries.
 * ShowAd maps an unconfigured location to AdLocation.Default, asks that location's generator for
 * an order, and walks the order through TryShowAd until one network's ShowAd promise resolves. The
 * winning network replaces the previously showing one, whose banner is hidden, and its impression
 * counters feed analytics. Session counters reset on each SessionStart event; calls made before
 * Init are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex.Ads;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Ordering;
using FendaDex.App;
using UnityEngine;

namespace FendaDex.Ads.Mediation
{
	internal class SimpleBannerAdNetworkMediator : IBannerAdNetworkMediator, IBannerAds
	{
		private readonly Dictionary<AdNetworkId, IBannerAdNetworkWrapper>
			networksById;
		/// <summary>
		/// One queue generator per configured location, created on first use in InitLocationQueue
		/// and reused by later Init calls.
		/// </summary>
		private readonly Dictionary<AdLocation, INetworkQueueGenerator>
			networkQueueByLocation;
		/// <summary>
		/// Per-location network configs that hold only networks present in networksById; its keys
		/// decide which locations GetActualLocation treats as configured.
		/// </summary>
		private readonly Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>
			networksConfigsByLocation;
		private readonly INetworkQueueGeneratorFactory queueGeneratorFactory;

		/// <summary>
		/// Network whose banner is on screen, or null when none is; set only after a successful
		/// ShowAd and cleared by HideAd.
		/// </summary>
		private IBannerAdNetworkWrapper networkCurrentlyShowing;
		private int lifetimeImpressions;
		private int sessionImpressions;
		private readonly Dictionary<AdLocation, int> sessionImpressionsByLocation;
		private bool initialized;
		
		
		private IAdsAnalytics analytics;
		public SimpleBannerAdNetworkMediator(INetworkQueueGeneratorFactory queueGeneratorFactory, ISession sessionManager, IAdsAnalytics analytics)
		{
			this.analytics = analytics;
			queueGeneratorFactory.ThrowIfNull(nameof(queueGeneratorFactory));
			sessionManager.ThrowIfNull(nameof(sessionManager));

			networksById = new Dictionary<AdNetworkId, IBannerAdNetworkWrapper>();
			networksConfigsByLocation = new Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>();
			networkQueueByLocation = new Dictionary<AdLocation, INetworkQueueGenerator>();

			// Session counters are reset through this subscription, while lifetimeImpressions is
			// never reset.
			sessionManager.SessionStart += this.ResetSessionStatistics;

			this.queueGeneratorFactory = queueGeneratorFactory;
			this.lifetimeImpressions = 0;
			this.sessionImpressions = 0;
			this.sessionImpressionsByLocation = new Dictionary<AdLocation, int>();
		}

		public void Init(IEnumerable<IBannerAdNetworkWrapper> adNetworks, AdTypeMediationConfig config)
		{
			adNetworks.ThrowIfNull(nameof(adNetworks));
			config.ThrowIfNull(nameof(config));
			config.LocationsConfig.ThrowIfNull("config.LocationsConfig");

			// Networks must be registered first, because UnionLocationConfigs drops any filter
			// entry whose network id is not yet in networksById.
			this.AddNewNetworks(adNetworks);
			foreach (var locationConfig in config.LocationsConfig)
			{
				var location = locationConfig.Key;
				var locationConfigvalue = locationConfig.Value;

				// Init can run more than once: existing location dictionaries and queue generators
				// are reused, so entries merge and the generator is re-initialised with the merged
				// set.
				var currentLocationNetworks = this.UnionLocationConfigs(location, locationConfigvalue);
				this.InitLocationQueue(location, currentLocationNetworks);
			}

			initialized = true;
		}

		public IEnumerable<IBannerAdNetworkWrapper> GetNetworks()
		{
			if (!initialized)
			{
				return Enumerable.Empty<IBannerAdNetworkWrapper>();
			}

			return networksById.Values;
		}

		public void ShowAd(AdLocation gameLocation, BannerPosition position)
		{
			if (!initialized)
			{
				return;
			}

			gameLocation.Name.ThrowIfNull("gameLocation.Name");
			// The same id ties the impression or lost-impression analytics event to this one
			// request.
			var operationId = SyriVik.GenerateUniqueString();
			var actualLocation = this.GetActualLocation(gameLocation);
			// The indexer throws KeyNotFoundException if the resolved location, Default included,
			// never got a queue generator from Init.
			var adNetworkPriority = this.GenerateNetworkPriorityForLocation(actualLocation);
			this.TryShowAd(adNetworkPriority, actualLocation, position, operationId)
				.Then(successNetworkIndex =>
				{
					// Only one banner stays up: the previous network is hidden once a new one has
					// shown.
					if (networkCurrentlyShowing != null)
					{
						networkCurrentlyShowing.HideAd();
					}

					// successNetworkIndex is the position in the priority list, so 0 means the
					// first choice filled the request.
					var adNetworkId = adNetworkPriority[successNetworkIndex];
					networkCurrentlyShowing = networksById[adNetworkId];
					// Counting happens before logging, so the first impression at a location in a
					// session is reported as 1 and the per-location lookup below finds its key.
					this.IncrementImpressionCount(actualLocation);

					//Analytics
					analytics.LogAdImpression(
						gameLocation,
						actualLocation,
						networkCurrentlyShowing.NetworkId,
						successNetworkIndex,
						sessionImpressionsByLocation[actualLocation],
						sessionImpressions,
						AdType.Banner,
						lifetimeImpressions,
						operationId
						);
				})
				.Catch(exception =>
				{
					// Reached when every network in the order failed, when the order was empty, or
					// when the success handler above threw.
					this.LogError(exception.ToString());
					analytics.LogAdLostImpression(gameLocation, actualLocation, AdType.Banner, operationId);
				});
		}

		public void HideAd()
		{
			if (!initialized)
			{
				return;
			}

			if (networkCurrentlyShowing != null)
			{
				networkCurrentlyShowing.HideAd();
			}
			networkCurrentlyShowing = null;
		}

		private void ResetSessionStatistics(object sender, EventArgs e)
		{
			sessionImpressions = 0;
			sessionImpressionsByLocation.Clear();
		}

		private void AddNewNetworks(IEnumerable<IBannerAdNetworkWrapper> adNetworks)
		{
			foreach (var adNetwork in adNetworks)
			{
				var networkId = adNetwork.NetworkId;
				// A duplicate id keeps the first wrapper, so each network is subscribed to
				// AdClicked once, even across repeated Init calls.
				if (!networksById.ContainsKey(networkId))
				{
					this.networksById.Add(networkId, adNetwork);
					RegisterNetwork(adNetwork);
					this.Log("Registering networkId: {0}", networkId);
				}
			}
		}

		private void RegisterNetwork(IBannerAdNetworkWrapper network)
		{
			network.AdClicked += NetworkOnAdClicked;
		}


		private Dictionary<AdNetworkId, AdNetworkMediationConfig> UnionLocationConfigs(AdLocation location, AdLocationMediationConfig locationConfig)
		{
			Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks = networksConfigsByLocation.Ensure(location, () => new Dictionary<AdNetworkId, AdNetworkMediationConfig>());

			locationConfig.ThrowIfNull("locationConfig.Value");
			locationConfig.NetworkFilter.ThrowIfNull("locationConfig.Value.NetworkFilter");
			foreach (var networkFilter in locationConfig.NetworkFilter)
			{
				AdNetworkId networkId = networkFilter.Key;
				networkId.Id.ThrowIfNullOrEmpty("networkFilter.Key");
				IBannerAdNetworkWrapper wrapper;
				if (!networksById.TryGetValue(networkFilter.Key, out wrapper))
				{
					this.LogError("Non-existent network in placement filter: " + (string)networkFilter.Key);
				}
				else
				{
					// A repeated network id overwrites its earlier config, including one from a
					// previous Init.
					currentLocationNetworks[networkFilter.Key] = networkFilter.Value;
				}
			}

			return currentLocationNetworks;
		}

		private void InitLocationQueue(AdLocation location, IDictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks)
		{
			var queueGenerator = networkQueueByLocation.Ensure(location, () => queueGeneratorFactory.Create());
			queueGenerator.Init(currentLocationNetworks);
		}

		private AdLocation GetActualLocation(AdLocation gameLocation)
		{
			if (networksConfigsByLocation.ContainsKey(gameLocation))
			{
				return gameLocation;
			}

			this.Log("No ad network configured for location {0}. Using default instead.", gameLocation.Name);
			return AdLocation.Default;
		}

		private IList<AdNetworkId> GenerateNetworkPriorityForLocation(AdLocation actualLocation)
		{
			var queueGenerator = networkQueueByLocation[actualLocation];
			var networkPriority = queueGenerator.GetOrder();
			return networkPriority;
		}


		/// <summary>
		/// Waterfall over the priority list: it tries the network at currentNetworkIndex and
		/// resolves with that index on success, or recurses with the next index on failure. When
		/// all fail, each level rejects with its own network's exception, so the caller gets the
		/// first network's error. For order [A, B] with both failing, index 2 rejects with "No more
		/// ad networks", B's level rejects with B's error, and A's level rejects with A's error.
		/// </summary>
		private RSG.IPromise<int> TryShowAd(IList<AdNetworkId> adNetworkPriority, AdLocation actualLocation, BannerPosition position, string operationId, int currentNetworkIndex = 0)
		{
			int networkCount = adNetworkPriority.Count;
			// An empty list, or running past the last index, rejects at once.
			if (currentNetworkIndex >= networkCount)
			{
				var message = "No more ad networks available for location {0} for {1} networks".FormatInvariant(actualLocation, networkCount);
				return RSG.Promise<int>.Rejected(new Exception(message));
			}

			RSG.Promise<int> chainPromise = new RSG.Promise<int>();
			var currentNetworkId = adNetworkPriority[currentNetworkIndex];
			// Ids handed to the generator come from the filtered configs, which hold only
			// registered networks, so this lookup is expected to find a wrapper.
			var currentNetwork = networksById[currentNetworkId];
			var ret = currentNetwork.ShowAd(actualLocation, position);
			ret.Then(
				() =>
				{
					chainPromise.Resolve(currentNetworkIndex);
				})
				.Catch(exception =>
				{
					TryShowAd(adNetworkPriority, actualLocation, position, operationId, currentNetworkIndex + 1)
						.Done(
							networkIndex =>
							{
								chainPromise.Resolve(networkIndex);
							},
							e =>
							{
								// The deeper error e is dropped in favour of this network's
								// exception.
								chainPromise.Reject(exception);
							})
						;
				});

			return chainPromise;
		}

		private void IncrementImpressionCount(AdLocation actualLocation)
		{
			lifetimeImpressions++;
			sessionImpressions++;
			int locationSessionImpressions;
			// TryGetValue leaves the count at 0 for a location not yet seen this session, so its
			// first impression stores 1.
			this.sessionImpressionsByLocation.TryGetValue(actualLocation, out locationSessionImpressions);
			this.sessionImpressionsByLocation[actualLocation] = locationSessionImpressions + 1;
		}

		private void NetworkOnAdClicked(object sender, EventArgs e)
		{
		}
	}
}
