/*
 * Holds booster prices and unlock values read from the remote config entry BoosterRemoteConfigNew.
 * GetConfig fetches the raw JSON string, deserializes it into the requested type and asserts the
 * result is not null. Nothing is cached, so each call parses again.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class BoosterRemoteConfig
{
	public BoosterRemoteConfig(){}

	public int pregameMoreMovesPrice;
	public int pregameLineAreaPrice;
	public int pregameRainbowPrice;

	public int ingamePopsiclePrice;
	public int ingamePopsicleLinePrice;
	public int ingameRainbowPrice;

	public int unlockPreGameMoreMoves;
	public int unlockPreGameLineArea;
	public int unlockPreGameRainbow;
	public int unlockPreGameDoubleLine;
	public int unlockPreGameDoubleArea;
	public int unlockPreGameRainbowArea;

	public int unlockInGamePopsicle;
	public int unlockInGamePopsicleLine;
	public int unlockInGameRainbow;

	public int unlockEndGameBooster0;
	public int unlockEndGameBooster1;
	public int unlockEndGameBooster2;
	public int unlockEndGameBooster3;
	public int unlockEndGameBooster4;
	public int unlockEndGameBooster5;

	public int endGameBooster0Price;
	public int endGameBooster1Price;
	public int endGameBooster2Price;
	public int endGameBooster3Price;
	public int endGameBooster4Price;
	public int endGameBooster5Price;

	public string enableNewBoosters;

	public static BoosterRemoteConfig GetConfig()
	{
		return GetConfig<BoosterRemoteConfig>("BoosterRemoteConfigNew");
	}

	/// <summary>
	/// Generic and protected so a subclass can pass its own type and key and still share this
	/// fetch, parse and assert path; T must derive from this class.
	/// </summary>
	protected static T GetConfig<T>(string key) where T : BoosterRemoteConfig
	{
		string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
		T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
		FenleLix.Assert(remoteConfig != null, "BoosterRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
		return remoteConfig;
	}
}
