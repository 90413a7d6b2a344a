/*
 * Suggests one booster after a lost level and hands the choice to the game-over popup. Init stores
 * the offered booster and calls SetupGoals, which shows the matching image and submits an
 * "offered" analytics event. When the enableNewBoosters remote flag is on, only the double-area,
 * double-line and rainbow-area offers are recognised. When it is off, only more-moves, line-area
 * and rainbow are. UseButtonAction opens the game-over popup, selects the same booster on it,
 * submits an "accepted" event and hides itself. Show registers a hide handler that opens the
 * game-over popup if none is showing, so closing always leads to game over.
 */
using Match3;
using Valroren;
using Valroren.Analytics;
using Valroren.RemoteConfig;
using System;
using FendaDex;
using UnityEngine;
namespace Match3
{
	public class SuggestionBoosterPopup : PopupBase
	{
		public GameObject MoreMovesImage;
		public GameObject LineAreaBoosterImage;
		public GameObject RainbowImage;
		public GameObject DoubleAreaImage;
		public GameObject DoubleLineImage;
		public GameObject RainbowAreaImage;
		private const string GAMEOVER_POPUP_ID = "gameOver";
		/// <summary>
		/// Set by Init, which must be called before SetupGoals or UseButtonAction can read it.
		/// </summary>
		private BoosterHint.BoosterPossible OfferBooster;
		private void SetupGoals()
		{
			// Stays empty when the offer does not match the active booster set, so no image is
			// shown and the event carries an empty name.
			string boosterName = string.Empty;
			BoosterRemoteConfig boosterRemoteConfig = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
			if (StringUtils.ToBool(boosterRemoteConfig.enableNewBoosters))
			{
				if (this.OfferBooster == BoosterHint.BoosterPossible.DOUBLEAREABOOSTER)
				{
					this.DoubleAreaImage.SetActive(true);
					boosterName = "DoubleAreaBooster";
				}
				else if (this.OfferBooster == BoosterHint.BoosterPossible.DOUBLELINEBOOSTER)
				{
					this.DoubleLineImage.SetActive(true);
					boosterName = "DoubleLineBooster";
				}
				else if (this.OfferBooster == BoosterHint.BoosterPossible.RAINBOWAREABOOSTER)
				{
					this.RainbowAreaImage.SetActive(true);
					boosterName = "RainbowAreaBooster";
				}
			}
			else if (this.OfferBooster == BoosterHint.BoosterPossible.MOREMOVES)
			{
				this.MoreMovesImage.SetActive(true);
				boosterName = "MoreMoves";
			}
			else if (this.OfferBooster == BoosterHint.BoosterPossible.LINEAREABOOSTER)
			{
				this.LineAreaBoosterImage.SetActive(true);
				boosterName = "LineAreaBooster";
			}
			else if (this.OfferBooster == BoosterHint.BoosterPossible.RAINBOW)
			{
				this.RainbowImage.SetActive(true);
				boosterName = "Rainbow";
			}
			StageConfig stageConfig = Match3Controller.instance.stageConfig;
			SuggestionBoosterPopupEvent suggestionBoosterPopupEvent = new SuggestionBoosterPopupEvent(PlayerStatus.GetCurrentStageIndex(), stageConfig.GetGameLevelConfigId(false), boosterName);
			suggestionBoosterPopupEvent.Submit();
		}
		public void UseButtonAction()
		{
			string boosterName = string.Empty;
			// The game-over popup is opened first, so the booster can be selected on it before
			// this popup hides.
			GameOverPopup gameOverPopup = Match3ScreenFlowController.instance.ShowGameOverPopup();
			BoosterRemoteConfig boosterRemoteConfig = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
			if (StringUtils.ToBool(boosterRemoteConfig.enableNewBoosters))
			{
				if (this.OfferBooster == BoosterHint.BoosterPossible.DOUBLEAREABOOSTER)
				{
					boosterName = "DoubleAreaBooster";
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.DOUBLE_AREA);
				}
				if (this.OfferBooster == BoosterHint.BoosterPossible.DOUBLELINEBOOSTER)
				{
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.DOUBLE_LINE);
					boosterName = "DoubleLineBooster";
				}
				if (this.OfferBooster == BoosterHint.BoosterPossible.RAINBOWAREABOOSTER)
				{
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.RAINBOW_AREA);
					boosterName = "RainbowAreaBooster";
				}
			}
			else
			{
				if (this.OfferBooster == BoosterHint.BoosterPossible.MOREMOVES)
				{
					boosterName = "MoreMoves";
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.MORE_MOVES);
				}
				if (this.OfferBooster == BoosterHint.BoosterPossible.LINEAREABOOSTER)
				{
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.LINE_AREA);
					boosterName = "LineAreaBooster";
				}
				if (this.OfferBooster == BoosterHint.BoosterPossible.RAINBOW)
				{
					gameOverPopup.SelectBooster(BoosterInfo.PreGameBoosters.RAINBOW);
					boosterName = "Rainbow";
				}
			}
			StageConfig stageConfig = Match3Controller.instance.stageConfig;
			SuggestionBoosterPopupAcceptedEvent suggestionBoosterPopupAcceptedEvent = new SuggestionBoosterPopupAcceptedEvent(PlayerStatus.GetCurrentStageIndex(), stageConfig.GetGameLevelConfigId(false), boosterName);
			suggestionBoosterPopupAcceptedEvent.Submit();
			// The hide handler from Show then finds the game-over popup already shown and does not
			// open a second one.
			base.HidePopUp();
		}
		public void Init(BoosterHint.BoosterPossible offerBooster)
		{
			this.OfferBooster = offerBooster;
			this.SetupGoals();
		}
		public void Close()
		{
			base.HidePopUp();
		}
		public override void Show(Action callback = null)
		{
			base.Show(null);
			// The handler looks up the shown game-over popup by its "gameOver" ID. It runs on
			// every hide, including Close.
			base.OnHide += delegate
			{
				GameOverPopup shownPopup = Valroren.ScreenFlow.ScreenManager.instance.GetShownPopup<GameOverPopup>(GAMEOVER_POPUP_ID);
				if (shownPopup == null)
				{
					Match3ScreenFlowController.instance.ShowGameOverPopup();
				}
			};
		}
		private void Start()
		{
			this.Setup();
		}
		private void Awake()
		{
			base.Awake();
		}
	}
}
