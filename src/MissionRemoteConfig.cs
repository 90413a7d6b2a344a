/*
 * Lazily loads mission values, a map from string keys to integer arrays, from the
 * MissionRemoteConfig entry and caches them in a static instance; a null result is retried on the
 * next access.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MissionRemoteConfig
{
	public MissionRemoteConfig(){}

	private static MissionRemoteConfig _instance;

	public Dictionary<string, int[]> missionValues;

	public static MissionRemoteConfig instance
	{
		get
		{
			if (_instance == null)
			{
				string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue("MissionRemoteConfig");
				_instance = JsonUtils.DeserializeObject<MissionRemoteConfig>(rawConfig);
				FenleLix.Assert(_instance != null, "MissionRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			}
			return _instance;
		}
	}
}
