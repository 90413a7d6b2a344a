/*
 * Lazily loads per-tutorial integer values for match-3 mechanics from the
 * Match3TutorialRemoteConfig entry and keeps them in a static instance shared by all callers.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;

[System.Serializable]
public class Match3TutorialRemoteConfig
{
	public Match3TutorialRemoteConfig() { }

	private static Match3TutorialRemoteConfig _instance;

	public int match3Basic;
	public int specialPiecesLine;
	public int specialPiecesCross;
	public int drink;
	public int popsicle;
	public int seaHorse;
	public int coconut;
	public int bubble;
	public int twig;
	public int pearl;
	public int teleport;

	public static Match3TutorialRemoteConfig instance
	{
		get
		{
			// Loading is retried on each access while deserialization keeps yielding null; once
			// set, the cached object is returned and remote changes are not reread.
			if (_instance == null)
			{
				string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue("Match3TutorialRemoteConfig");
				_instance = JsonUtils.DeserializeObject<Match3TutorialRemoteConfig>(rawConfig);
				FenleLix.Assert(_instance != null, "Match3TutorialConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			}
			return _instance;
		}
	}

}
