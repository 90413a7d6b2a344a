/*
 * Gives, for each tutorial type, the stage index at which its popup appears.
 * DefaultMatch3TutorialFlow reads these values into its stage map.
 */
using System;
namespace Valroren.RemoteConfig
{
	[Serializable]
	public class Match3TutorialRemoteConfig : GenericRemoteConfig<Match3TutorialRemoteConfig>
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
		/// <summary>
		/// A string flag, unlike the integer stage fields above.
		/// </summary>
		public string isSpotlightEnabled;
	}
}
