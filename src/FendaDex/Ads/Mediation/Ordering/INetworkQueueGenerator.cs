/*
 * Init takes per-network mediation configs; GetOrder returns a list of network ids.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Mediation.Ordering
{
	internal interface INetworkQueueGenerator
	{
		List<AdNetworkId> GetOrder();
		void Init(IDictionary<AdNetworkId, AdNetworkMediationConfig> configsByAdNetwork);
	}
}
