using Valroren.RemoteConfig;
using System.Collections.Generic;
using FendaDex;
namespace Match3
{
	/// <summary>
	/// Base tutorial strategy that maps each tutorial type to the stage index where it appears.
	/// </summary>
	public class StrategyMatch3TutorialFlow : IMatch3TutorialFlow
	{
		protected Match3ScreenFlowController _match3ScreenFlow;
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
		/// Fills one entry per tutorial type from remote config. The count of 19 must match the
		/// enum values, and Add throws if InitTutorial runs twice.
		/// </summary>
		public override void InitTutorial()
		{
			int num = 19;
			int num2 = 0;
			Match3TutorialRemoteConfig config = Match3TutorialRemoteConfig.GetConfig();
			for (int i = 0; i < num; i++)
			{
				switch ((Match3TutorialPopup.TutorialType)i)
				{
				case Match3TutorialPopup.TutorialType.match3Basic:
					num2 = config.match3Basic;
					break;
				case Match3TutorialPopup.TutorialType.specialPiecesLine:
					num2 = config.specialPiecesLine;
					break;
				case Match3TutorialPopup.TutorialType.specialPiecesCross:
					num2 = config.specialPiecesCross;
					break;
				case Match3TutorialPopup.TutorialType.drink:
					num2 = config.drink;
					break;
				case Match3TutorialPopup.TutorialType.popsicle:
					num2 = config.popsicle;
					break;
				case Match3TutorialPopup.TutorialType.seaHorse:
					num2 = config.seaHorse;
					break;
				case Match3TutorialPopup.TutorialType.coconut:
					num2 = config.coconut;
					break;
				case Match3TutorialPopup.TutorialType.bubble:
					num2 = config.bubble;
					break;
				// bubble2 has no config field and keeps the previous value, so it shares bubble's
				// stage.
				case Match3TutorialPopup.TutorialType.bubble2:
					break;
				case Match3TutorialPopup.TutorialType.twig:
					num2 = config.twig;
					break;
				case Match3TutorialPopup.TutorialType.pearl:
					num2 = config.pearl;
					break;
				case Match3TutorialPopup.TutorialType.teleport:
					num2 = config.teleport;
					break;
				case Match3TutorialPopup.TutorialType.popsicleLine:
					num2 = config.popsicleLine;
					break;
				case Match3TutorialPopup.TutorialType.rainbow:
					num2 = config.rainbow;
					break;
				case Match3TutorialPopup.TutorialType.jam:
					num2 = config.jam;
					break;
				// jam2 likewise reuses jam's stage.
				case Match3TutorialPopup.TutorialType.jam2:
					break;
				case Match3TutorialPopup.TutorialType.jamline:
					num2 = config.jamline;
					break;
				case Match3TutorialPopup.TutorialType.box:
					num2 = config.box;
					break;
				case Match3TutorialPopup.TutorialType.rope:
					num2 = config.rope;
					break;
				default:
					FenleLix.LogError("Match3ScreenFlow: Invalid tutorial index", 0);
					break;
				}
				this._tutorialStages.Add((Match3TutorialPopup.TutorialType)i, num2);
			}
		}
		/// <summary>
		/// Shows only the first tutorial whose stage equals the current stage. When types share a
		/// stage, the later ones are never shown on that stage.
		/// </summary>
		public override void CheckForTutorial()
		{
			int currentStageIndex = PlayerStatus.GetCurrentStageIndex();
			foreach (Match3TutorialPopup.TutorialType current in this._tutorialStages.Keys)
			{
				int tutType = (int)current;
				if (this._tutorialStages[(Match3TutorialPopup.TutorialType)tutType] == currentStageIndex)
				{
					this._match3ScreenFlow.ShowTutorialPopup((Match3TutorialPopup.TutorialType)tutType);
					return;
				}
			}
		}
	}
}
