/*
 * Defines a queue generator: Init receives probability configs keyed by network, and GetOrder
 * returns an ordered list of network keys.
 */
using System.Collections.Generic;

using FendaDex;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Networks.Mediation {
	interface IQueueGenerator {
		void Init(IDictionary<string, ProbabilityConfig> configsByAdNetwork);
		List<string> GetOrder();
	}
}
