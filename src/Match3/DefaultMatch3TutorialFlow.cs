/*
 * Decides which tutorial popup, if any, opens when a match-3 level starts. InitTutorial reads the
 * tutorial remote config once and fills _tutorialStages, which maps each tutorial type to the
 * stage index where it appears. CheckForTutorial later compares the player's current stage index
 * with that map and asks the screen flow controller to show at most one popup. InitTutorial must
 * run before CheckForTutorial, or the map is empty and nothing is shown. The base strategy leaves
 * both methods empty, so strategies that don't override them never show tutorials.
 */
using Valroren.RemoteConfig;
using System.Collections.Generic;
using FendaDex;
namespace Match3
{
	public class StrategyMatch3TutorialFlow : IMatch3TutorialFlow
	{
		protected Match3ScreenFlowController _match3ScreenFlow;
		/// <summary>
		/// Maps each tutorial type to the stage index at which its popup appears.
		/// </summary>
		protected Dictionary<Match3TutorialPopup.TutorialType, int> _tutorialStages;
		public StrategyMatch3TutorialFlow(Match3ScreenFlowController match3ScreenFlow)
		{
			this._match3ScreenFlow = match3ScreenFlow;
			this._tutorialStages = new Dictionary<Match3TutorialPopup.TutorialType, int>();
		}
		public virtual void InitTutorial()
		{
		}
		public virtual void CheckForTutorial()
		{
		}
	}
	public class DefaultMatch3TutorialFlow : StrategyMatch3TutorialFlow
	{
		public DefaultMatch3TutorialFlow(Match3ScreenFlowController match3ScreenFlow) : base(match3ScreenFlow)
		{
		}
		/// <summary>
		/// Must run only once per instance, because Dictionary.Add throws on a key that is already
		/// present.
		/// </summary>
		public override void InitTutorial()
		{
			// The loop casts each index from 0 to 18 to TutorialType, and the switch has one case
			// for each of those 19 values.
			int tutorialTypeCount = 19;
			// Declared outside the loop, so a case that does not assign it keeps the value from
			// the previous iteration.
			int stage = 0;
			Match3TutorialRemoteConfig config = Match3TutorialRemoteConfig.GetConfig();
			for (int i = 0; i < tutorialTypeCount; i++)
			{
				switch ((Match3TutorialPopup.TutorialType)i)
				{
				case Match3TutorialPopup.TutorialType.match3Basic:
					stage = config.match3Basic;
					break;
				case Match3TutorialPopup.TutorialType.specialPiecesLine:
					stage = config.specialPiecesLine;
					break;
				case Match3TutorialPopup.TutorialType.specialPiecesCross:
					stage = config.specialPiecesCross;
					break;
				case Match3TutorialPopup.TutorialType.drink:
					stage = config.drink;
					break;
				case Match3TutorialPopup.TutorialType.popsicle:
					stage = config.popsicle;
					break;
				case Match3TutorialPopup.TutorialType.seaHorse:
					stage = config.seaHorse;
					break;
				case Match3TutorialPopup.TutorialType.coconut:
					stage = config.coconut;
					break;
				case Match3TutorialPopup.TutorialType.bubble:
					stage = config.bubble;
					break;
				// Has no config field, so this type keeps the stage left by the previous
				// iteration.
				case Match3TutorialPopup.TutorialType.bubble2:
					break;
				case Match3TutorialPopup.TutorialType.twig:
					stage = config.twig;
					break;
				case Match3TutorialPopup.TutorialType.pearl:
					stage = config.pearl;
					break;
				case Match3TutorialPopup.TutorialType.teleport:
					stage = config.teleport;
					break;
				case Match3TutorialPopup.TutorialType.popsicleLine:
					stage = config.popsicleLine;
					break;
				case Match3TutorialPopup.TutorialType.rainbow:
					stage = config.rainbow;
					break;
				case Match3TutorialPopup.TutorialType.jam:
					stage = config.jam;
					break;
				// Has no config field either, and keeps the previous iteration's stage.
				case Match3TutorialPopup.TutorialType.jam2:
					break;
				case Match3TutorialPopup.TutorialType.jamline:
					stage = config.jamline;
					break;
				case Match3TutorialPopup.TutorialType.box:
					stage = config.box;
					break;
				case Match3TutorialPopup.TutorialType.rope:
					stage = config.rope;
					break;
				default:
					FenleLix.LogError("Match3ScreenFlow: Invalid tutorial index", 0);
					break;
				}
				// The type is added even after the default branch logs an error.
				this._tutorialStages.Add((Match3TutorialPopup.TutorialType)i, stage);
			}
		}
		/// <summary>
		/// For example, if the config sets drink to 12 and the player is on stage 12, the drink
		/// popup is shown.
		/// </summary>
		public override void CheckForTutorial()
		{
			int currentStageIndex = PlayerStatus.GetCurrentStageIndex();
			foreach (Match3TutorialPopup.TutorialType type in this._tutorialStages.Keys)
			{
				if (this._tutorialStages[type] == currentStageIndex)
				{
					this._match3ScreenFlow.ShowTutorialPopup(type);
					// Returns after the first match, so only one tutorial opens even when several
					// types share a stage.
					return;
				}
			}
		}
	}
}
