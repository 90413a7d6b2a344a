/*
 * Reads the life refill price and refill time from remote config. GetConfig uses the
 * LivesRemoteConfigNew entry and the Legacy subclass uses the LivesRemoteConfig entry, both
 * through the protected GetConfig<T>, which deserializes the JSON and asserts it is not null. No
 * result is cached.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class LivesRemoteConfig
{
	public LivesRemoteConfig(){}

	public int refillPrice;
	public float lifeRefillTime;

	public static LivesRemoteConfig GetConfig()
	{
		return GetConfig<LivesRemoteConfig>("LivesRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : LivesRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "LivesRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class LivesRemoteConfigLegacy : LivesRemoteConfig
{
	public LivesRemoteConfigLegacy() { }
	public new static LivesRemoteConfigLegacy GetConfig()
	{
		return GetConfig<LivesRemoteConfigLegacy>("LivesRemoteConfig");
	}

}
