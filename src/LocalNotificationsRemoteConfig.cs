/*
 * Lazily loads a schedule hour and a list of day triggers from the LocalNotificationsRemoteConfig
 * entry and caches them in a static instance.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class LocalNotificationsRemoteConfig
{	
	public LocalNotificationsRemoteConfig(){}

	private static LocalNotificationsRemoteConfig _instance;
	public int dayScheduleHour;
	public double[] daysOutTriggers;

	public static LocalNotificationsRemoteConfig instance
	{
		get
		{
			// A null parse leaves _instance null, so the next access fetches and parses again.
			if (_instance == null)
			{
				string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue("LocalNotificationsRemoteConfig");
				_instance = JsonUtils.DeserializeObject<LocalNotificationsRemoteConfig>(rawConfig);
				FenleLix.Assert(_instance != null, "LocalNotificationsRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			}
			return _instance;
		}
	}
}
