/*
 * Lazily loads the number of tries and the discount percentage for the more-moves offer from the
 * MoreMovesSpecialOfferRemoteConfig entry into a static instance; a null parse is retried on the
 * next access. Both values are parsed as doubles.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class MoreMovesSpecialOfferRemoteConfig
{	
	public MoreMovesSpecialOfferRemoteConfig(){}

	private static MoreMovesSpecialOfferRemoteConfig _instance;
	public double numberOfTries;
	public double discountPercentage;

	public static MoreMovesSpecialOfferRemoteConfig instance
	{
		get
		{
			if (_instance == null)
			{
				string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue("MoreMovesSpecialOfferRemoteConfig");
				_instance = JsonUtils.DeserializeObject<MoreMovesSpecialOfferRemoteConfig>(rawConfig);
				FenleLix.Assert(_instance != null, "MoreMovesSpecialOfferRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			}
			return _instance;
		}
	}
}
