/*
 * Builds a fixed ad configuration whose default ad context holds a single network, "Dummy", with
 * weight 1 and backfill 1. The first AdConfig argument is left null, so only the mediation part is
 * filled in. The finished config reaches the caller through FenviZo.RunWithDelay with zero delay
 * instead of a direct call to the callback.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Networks.Dummy {
	internal class DummyAdConfigProvider : IAdConfigProvider {
		public DummyAdConfigProvider() {
        }

		public void GetConfigAsync(Action<AdConfig> callback) {
			ProbabilityConfig dummyNetworkProbability = new ProbabilityConfig(1, 1);
			var probabilityByAdNetwork = new Dictionary<string, ProbabilityConfig>() { { "Dummy", dummyNetworkProbability } };
			var dummyAdContext = new AdContextConfig(probabilityByAdNetwork);
			var adContextConfigByAdContextKey = new Dictionary<AdContextKey, AdContextConfig>() { { AdContextKey.DefaultContext, dummyAdContext } };
			var adMediationConfig = new AdMediationConfig(adContextConfigByAdContextKey);
			var adConfig = new AdConfig(null, adMediationConfig);
			FenviZo.RunWithDelay(0f, new WaitAndDoCallback(() => callback(adConfig)), 0);
        }
	}
}
