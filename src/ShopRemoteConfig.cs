/*
 * Reads two shop offer values from the ShopRemoteConfigNew entry through the protected
 * GetConfig<T>, which deserializes the JSON and asserts it is not null, without caching.
 * BoosterRemoteConfigLegacy, also defined here, hides BoosterRemoteConfig.GetConfig with a version
 * reading the BoosterRemoteConfig entry.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class ShopRemoteConfig
{
	public ShopRemoteConfig(){}

	public int shopBestOffer;
	public int shopMorePopular;

	public static ShopRemoteConfig GetConfig()
	{
		return GetConfig<ShopRemoteConfig>("ShopRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : ShopRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "ShopRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class BoosterRemoteConfigLegacy : BoosterRemoteConfig
{
	public BoosterRemoteConfigLegacy() { }
	public new static BoosterRemoteConfigLegacy GetConfig()
	{
		return GetConfig<BoosterRemoteConfigLegacy>("BoosterRemoteConfig");
	}

}
