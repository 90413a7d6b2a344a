/*
 * Reads an unlock stage index and a reward amount from remote config, either from the
 * FacebookConnectRewardRemoteConfigNew entry or, through the Legacy subclass, from the
 * FacebookConnectRewardRemoteConfig entry. Both go through the protected GetConfig<T>, which
 * deserializes the JSON into the caller's type and asserts it is not null. Results are not cached.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class FacebookConnectRewardRemoteConfig
{
	public FacebookConnectRewardRemoteConfig(){}

	public int unlockStageIndex;
	public int scReward;

	public static FacebookConnectRewardRemoteConfig GetConfig()
	{
		return GetConfig<FacebookConnectRewardRemoteConfig>("FacebookConnectRewardRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : FacebookConnectRewardRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "FacebookConnectRewardRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class FacebookConnectRewardRemoteConfigLegacy : FacebookConnectRewardRemoteConfig
{
	public FacebookConnectRewardRemoteConfigLegacy() { }
	public new static FacebookConnectRewardRemoteConfigLegacy GetConfig()
	{
		return GetConfig<FacebookConnectRewardRemoteConfigLegacy>("FacebookConnectRewardRemoteConfig");
	}

}
