/*
 * Builds the order in which ad networks are tried. Init checks the per-network configs, loads
 * their weights into a WeightedRandom and precomputes a backfill list. That list holds only
 * networks with a non-negative backfill, sorted by that value from lowest up. Each GetOrder call
 * draws one network by weight and puts it first, then appends the backfill list without that
 * network. Init must run before GetOrder, because the two fields GetOrder reads are assigned only
 * in Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex;
using FendaDex.Ads.Config;
using FendaDex.GarroNor;

namespace FendaDex.Ads.Networks.Mediation
{
	internal class AdNetworkQueueGenerator : IQueueGenerator
	{
		const string ERROR_INVALID_NETWORK_PATTERN = "Invalid network config. The network {0} must have either positive weight (is was {1}) or non-negative backfill (it was {2}).";

		/// <summary>
		/// Network keys with backfill zero or above, in ascending backfill order; filled by Init
		/// and reused unchanged by every GetOrder call.
		/// </summary>
		List<string> backfill;

		WeightedRandom<string> networkWeightedRandom;

		public AdNetworkQueueGenerator()
		{
		}

		public void Init(IDictionary<string, ProbabilityConfig> configsByAdNetwork)
		{
			Validate(configsByAdNetwork);

			var weightsByAdNetwork = configsByAdNetwork.ToDictionary(
				keySelector: (pair) => pair.Key,
				elementSelector: (pair) => pair.Value.Weight);
			networkWeightedRandom = new WeightedRandom<string>(weightsByAdNetwork);

			backfill = GenerateBackfillList(configsByAdNetwork);
		}

		public List<string> GetOrder()
		{
			string selectedAdNetwork = LotteryAdNetwork();
			List<string> order = new List<string>();
			// A null or empty draw adds nothing here, so the order is then just the backfill list.
			if (!string.IsNullOrEmpty(selectedAdNetwork)) { order.Add(selectedAdNetwork); }

			// The drawn network is left out of the backfill so it appears only once. For example,
			// with backfill A=1, B=0 and C=-1 the list is [B, A]. Drawing A gives [A, B], and
			// drawing C gives [C, B, A].
			IEnumerable<string> backfillOrder = from adNetworkId in backfill
												where !Extensions.EqualsOrdinal(adNetworkId, selectedAdNetwork)
												select adNetworkId;
			order.AddRange(backfillOrder);

			return order;
		}

		static void Validate(IDictionary<string, ProbabilityConfig> weightsByAdNetwork)
		{
			Extensions.ThrowIfNull(weightsByAdNetwork, "weightsByAdNetwork");
			foreach (var entry in weightsByAdNetwork) {
				string adNetwork = entry.Key;
				ProbabilityConfig probabilityConfig = entry.Value;
				// A network is rejected only when it can be neither drawn nor backfilled: weight
				// zero or below and a negative backfill.
				if (probabilityConfig.Weight <= 0 && probabilityConfig.Backfill < 0) {
					string message = Extensions.FormatInvariant(ERROR_INVALID_NETWORK_PATTERN, adNetwork, probabilityConfig.Weight, probabilityConfig.Backfill);
					throw new ArgumentException(message, "weightsByAdNetwork");
				}
			}
		}

		string LotteryAdNetwork()
		{
			return networkWeightedRandom.GetItem(-1);
		}

		static List<string> GenerateBackfillList(IDictionary<string, ProbabilityConfig> probabilityConfigs)
		{
			// OrderBy is a stable sort, so networks with equal backfill values keep the
			// dictionary's enumeration order relative to each other.
			var backfillOrder = probabilityConfigs
				.Where((backfillWeight) => backfillWeight.Value.Backfill >= 0)
				.OrderBy((backfillWeight) => backfillWeight.Value.Backfill)
				.Select((pair) => pair.Key)
				.ToList<string>();

			return backfillOrder;
		}
	}
}
