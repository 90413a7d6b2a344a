/*
 * Reads a JSON string from remote config under the key "Match3TutorialRemoteConfig" and
 * deserializes it into this serializable class's public fields. It asserts the result is not null
 * before returning it. The protected generic GetConfig lets a subclass reuse the same lookup with
 * its own key and type, because the constraint accepts this class or any type derived from it.
 */
using System;
using FendaDex;
using UnityEngine;

using Valroren;
using Valroren.Utils;
using Valroren.Analytics;

namespace Valroren.Analytics
{
	[Serializable]
	public class Match3TutorialRemoteConfig
	{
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
		public int popsicleLine;
		public int rainbow;
		public int jam;
		public int jamline;
		public int box;
		public int rope;
		public string isSpotlightEnabled;


		public static Match3TutorialRemoteConfig GetConfig()
		{
			return GetConfig<Match3TutorialRemoteConfig>("Match3TutorialRemoteConfig");
		}

		protected static T GetConfig<T>(string key) where T : Match3TutorialRemoteConfig
		{
			string jsonString = TalriDor.RemoteConfig.GetValue(key);
			T config = JsonUtils.DeserializeObject<T>(jsonString);

			FenleLix.Assert(config != null, "Match3TutorialRemoteConfig: Default json is invalid!", 1);

			return config;
		}
	}
}
