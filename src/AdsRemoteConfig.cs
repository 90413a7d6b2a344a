/*
 * Reads ad settings from remote config by key, deserializes the JSON into this class and asserts
 * the result is not null. The Legacy subclass reuses that path with the key lacking the New
 * suffix. Nothing is cached, so every GetConfig call fetches and parses again.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class AdsRemoteConfig
{
	public AdsRemoteConfig(){}

	public string EnableMapAds;
	public string EnableMatch3Ads;
	public string EnableEngGameDoubleRewardAds;
	public string RewardBonusPercentage;
	public string EnableHardLevelIncreaseReward;
	public string HardLevelRewardBonusPercentage;

	public static AdsRemoteConfig GetConfig()
	{
		return GetConfig<AdsRemoteConfig>("AdsRemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : AdsRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "AdsRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}

public class AdsRemoteConfigLegacy : AdsRemoteConfig
{
	public AdsRemoteConfigLegacy() { }
	public new static AdsRemoteConfigLegacy GetConfig()
	{
		return GetConfig<AdsRemoteConfigLegacy>("AdsRemoteConfig");
	}

}
