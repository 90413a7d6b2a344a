/*
 * Reads match-3 values, the last match-3 stage and two coin bonuses, from the
 * Match3RemoteConfigNew entry. GetConfig deserializes the JSON through the protected GetConfig<T>,
 * asserts the result is not null and returns it without caching.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class Match3RemoteConfig
{
	public Match3RemoteConfig(){}

	public int lastStageOfMatch3;
	public int bonusCoinAmountBySpecialPiece;
	public int bonusEndGameCoin;

	public static Match3RemoteConfig GetConfig()
	{
		return GetConfig<Match3RemoteConfig>("Match3RemoteConfigNew");
	}

	protected static T GetConfig<T>(string key) where T : Match3RemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "Match3RemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}
