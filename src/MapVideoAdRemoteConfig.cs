/*
 * Reads the minimum interval and the reward amount range for map video ads from remote config.
 * GetConfig uses MapVideoAdRemoteConfigNew and the Legacy subclass uses MapVideoAdRemoteConfig,
 * both through the protected GetConfig<T>, which deserializes and asserts non-null.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class MapVideoAdRemoteConfig
{
	public MapVideoAdRemoteConfig(){}

	public int mapVideoAdMinimumInterval;
	/// <summary>
	/// The range is taken as given, with no ordering check between min and max.
	/// </summary>
	public int mapVideoAdRewardAmountMin;
	public int mapVideoAdRewardAmountMax;

	public static MapVideoAdRemoteConfig GetConfig()
	{
		return GetConfig<MapVideoAdRemoteConfig>("MapVideoAdRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : MapVideoAdRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "MapVideoAdRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class MapVideoAdRemoteConfigLegacy : MapVideoAdRemoteConfig
{
	public MapVideoAdRemoteConfigLegacy() { }
	public new static MapVideoAdRemoteConfigLegacy GetConfig()
	{
		return GetConfig<MapVideoAdRemoteConfigLegacy>("MapVideoAdRemoteConfig");
	}

}
