/*
 * Loads the list of bundle offers from remote config. GetConfig reads the
 * BundleOffersRemoteConfigNew entry, and the Legacy subclass hides it with a version reading
 * BundleOffersRemoteConfig. Both go through the shared protected GetConfig<T>, which deserializes
 * the JSON and asserts it is not null, and each call fetches and parses anew.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class BundleOffersRemoteConfig
{
	public BundleOffersRemoteConfig(){}

	public BundleOffer[] bundleOffers;

	public static BundleOffersRemoteConfig GetConfig()
	{
		return GetConfig<BundleOffersRemoteConfig>("BundleOffersRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : BundleOffersRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "BundleOffersRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class BundleOffersRemoteConfigLegacy : BundleOffersRemoteConfig
{
	public BundleOffersRemoteConfigLegacy() { }
	public new static BundleOffersRemoteConfigLegacy GetConfig()
	{
		return GetConfig<BundleOffersRemoteConfigLegacy>("BundleOffersRemoteConfig");
	}

}
