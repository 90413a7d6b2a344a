/*
 * Reads the customization price and map tutorial settings from the CustomizationRemoteConfig
 * entry. GetConfig passes that key to the protected GetConfig<T>, which deserializes the JSON into
 * the requested type, asserts it is not null and returns it. Nothing is cached between calls.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

namespace Valroren.Analytics
{

	[System.Serializable]
	public class CustomizationRemoteConfig
	{
		public CustomizationRemoteConfig(){}

		public int CustomizationPrice;
		public int ThresholdToShowMapTutorial;
		public string IsMapTutorialActive;
		public string TutorialBuildingTarget;

		public static CustomizationRemoteConfig GetConfig()
		{
			return GetConfig<CustomizationRemoteConfig>("CustomizationRemoteConfig");
		}

		protected static T GetConfig<T>(string key) where T : CustomizationRemoteConfig
		{
			string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue(key);
			T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
			FenleLix.Assert(remoteConfig != null, "CustomizationRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			return remoteConfig;
		}
	}

}
