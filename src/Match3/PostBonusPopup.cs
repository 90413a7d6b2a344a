/*
 * Drives the popup shown after the bonus phase of a won level. On startup it instantiates a
 * skinnable icon and wires the tap button to leave for the map. ShowDoubleReward offers a rewarded
 * video by sliding the icon, coins and text up and fading in a button. WatchDoubleRewardVideoAd
 * raises ShowAdRequested and locks the popup. OnVideoFinished undoes the slide and awards extra
 * coins, which CountIncreasedBonusCoins computes from the remote ads config, then animates the
 * coin text.
 */
using DG.Tweening;
using Valroren;
using Valroren.Analytics;
using Valroren.RemoteConfig;
using Valroren.Skins;
using System;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;
namespace Match3
{
	public class PostBonusPopup : PopupBase
	{
		/// <summary>
		/// Divided by the extra coin count to get the delay between coin-counter steps.
		/// </summary>
		public float VelocityCoinCounter = 1f;
		/// <summary>
		/// The vertical distance the icon, coins and text move up, which OnVideoFinished moves back
		/// down.
		/// </summary>
		public float YAnimationOffset = 1f;
		public float TweenAnimationTime = 3f;
		public Button tapButton;
		public Transform iconParent;
		public Transform CoinHolder;
		public GameObject DoubleRewardButton;
		public GameObject MeshText;
		public PostBonusCoinText CoinText;
		private Tween coinAndShellTween;
		private const string ICON_SKINNABLE_ID = "PostBonusPopupIcon";
		private const string ERR_NULL_TAP_BUTTON = "PostBonusPopup: null button component!";
		private const string ERR_NULL_POST_BONUS_ICON = "PostBonusPopup: null post bonus component!";
		private const string ERR_NULL_POST_BONUS_PARENT = "PostBonusPopup: null post bonus parent transform component!";
		private PostBonusIconBase postBonusIcon;
		private Valroren.Ads.IncentivizedAdMediatorWrapper adMediator;
		public event EventHandler ShowAdRequested;
		public event EventHandler CancelAdRequested;
		/// <summary>
		/// When show is false, the button is only hidden and no animation runs.
		/// </summary>
		public void ShowDoubleReward(bool show)
		{
			this.DoubleRewardButton.SetActive(show);
			if (!show)
			{
				return;
			}
			Sequence sequence = DOTween.Sequence();
			Tweener iconMove = this.iconParent.transform.DOMove(new Vector3(this.iconParent.transform.position.x, this.iconParent.transform.position.y + this.YAnimationOffset, this.iconParent.transform.position.z), this.TweenAnimationTime, false);
			Tweener coinsMove = this.CoinHolder.transform.DOMove(new Vector3(this.CoinHolder.transform.position.x, this.CoinHolder.transform.position.y + this.YAnimationOffset, this.CoinHolder.transform.position.z), this.TweenAnimationTime, false);
			Tweener textMove = this.MeshText.transform.DOMove(new Vector3(this.MeshText.transform.position.x, this.MeshText.transform.position.y + this.YAnimationOffset, this.MeshText.transform.position.z), this.TweenAnimationTime, false);
			CanvasGroup doubleCanvasGroup = this.DoubleRewardButton.GetComponent<CanvasGroup>();
			// The fade takes 2 seconds. It is inserted at 1 second, so it overlaps the last part
			// of the 3-second default move.
			Tweener buttonFade = DOVirtual.Float(0f, 1f, 2f, delegate(float alpha)
			{
				doubleCanvasGroup.alpha = alpha;
			});
			sequence.Insert(0f, iconMove);
			sequence.Insert(0f, coinsMove);
			sequence.Insert(0f, textMove);
			sequence.Insert(1f, buttonFade);
			sequence.SetEase(Ease.OutExpo);
			// The button becomes interactable only after the whole sequence ends, so it can't be
			// tapped mid-animation.
			sequence.OnComplete(delegate
			{
				this.DoubleRewardButton.GetComponent<Button>().interactable = true;
			});
			sequence.Play<Sequence>();
		}
		/// <summary>
		/// Background music looping is turned off and the popup is locked. OnVideoFinished restores
		/// both.
		/// </summary>
		public void WatchDoubleRewardVideoAd()
		{
			Match3Controller.instance.SetBGMLoop(false);
			this._popupCanvasGroup.interactable = false;
			if (this.ShowAdRequested != null)
			{
				this.ShowAdRequested(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// finishedAd false means the video was not completed, which opens the watch-video popup
		/// instead of giving a reward.
		/// </summary>
		public void OnVideoFinished(bool finishedAd)
		{
			Match3Controller.instance.SetBGMLoop(true);
			if (finishedAd)
			{
				StageConfig stageConfig = Match3Controller.instance.stageConfig;
				// Subtracts the offset that ShowDoubleReward added. Assigning a Vector2 sets z to
				// 0.
				this.iconParent.transform.position = new Vector2(this.iconParent.transform.position.x, this.iconParent.transform.position.y - this.YAnimationOffset);
				this.CoinHolder.transform.position = new Vector2(this.CoinHolder.transform.position.x, this.CoinHolder.transform.position.y - this.YAnimationOffset);
				this.MeshText.transform.position = new Vector2(this.MeshText.transform.position.x, this.MeshText.transform.position.y - this.YAnimationOffset);
				this.DoubleRewardButton.SetActive(false);
				// The multiplier is applied to the coins already earned in this level.
				int extraCoins = this.CountIncreasedBonusCoins(Match3Controller.instance.CoinsCounter, stageConfig);
				if (extraCoins > 0)
				{
					PlayerStatus.IncrementSC(extraCoins, "bonus_double");
					DoubleCoinAdsWatchedEvent doubleCoinAdsWatchedEvent = new DoubleCoinAdsWatchedEvent(PlayerStatus.GetCurrentStageIndex(), stageConfig.GetGameLevelConfigId(false), extraCoins);
					doubleCoinAdsWatchedEvent.Submit();
					// For example, 20 extra coins with a velocity of 1 gives a 0.05-second step
					// delay.
					float delay = this.VelocityCoinCounter / extraCoins;
					FenviZo.RunWithDelay(delay, this.CoinText.AnimationUpdateCoins, extraCoins - 1);
				}
			}
			else
			{
				Match3ScreenFlowController.instance.ShowWatchVideoPopup();
			}
			// Runs on both paths, so the popup never stays locked after the video callback.
			this._popupCanvasGroup.interactable = true;
		}
		/// <summary>
		/// Tells listeners to cancel any pending ad before the map scene loads.
		/// </summary>
		public void LoadMapScene()
		{
			if (this.CancelAdRequested != null)
			{
				this.CancelAdRequested(this, EventArgs.Empty);
			}
			Match3ScreenFlowController.instance.LoadMapScene();
		}
		private void SetPopupIcon()
		{
			PrefabSkin prefabSkin = SkinManager.GetPrefabSkin(ICON_SKINNABLE_ID);
			if (prefabSkin == null)
			{
				FenleLix.LogError("PostBonusPopup: prefabSkin is null", 0);
			}
			if (prefabSkin.prefab == null)
			{
				FenleLix.LogError("PostBonusPopup: prefabSkin.prefab is null", 0);
			}
			this.postBonusIcon = TalriDor.InstanceManager.InstantiateAs<PostBonusIconBase>(prefabSkin.prefab, this.iconParent, false);
			if (this.postBonusIcon == null)
			{
				FenleLix.LogError(ERR_NULL_POST_BONUS_ICON, 0);
			}
			this.postBonusIcon.TransitionToIdle(0, false, true, 0f);
		}
		/// <summary>
		/// Returns round(initialBonus × percentage), where the percentage string is a direct
		/// multiplier. For example, 40 coins with "0.5" gives 20. It returns 0 when the config is
		/// missing or no percentage string is set. The hard-level percentage is used only when the
		/// level is hard, the feature is enabled and the value is present. Otherwise the regular
		/// percentage is used.
		/// </summary>
		private int CountIncreasedBonusCoins(int initialBonus, StageConfig stageConfig)
		{
			float bonusPercentage = 0f;
			int result = 0;
			AdsRemoteConfig config = AdsRemoteConfig.GetConfig();
			if (config == null)
			{
				return result;
			}
			if (stageConfig.IsHardLevel() && StringUtils.ToBool(config.EnableHardLevelIncreaseReward) && config.HardLevelRewardBonusPercentage != null)
			{
				bonusPercentage = float.Parse(config.HardLevelRewardBonusPercentage);
			}
			else if (config.RewardBonusPercentage != null)
			{
				bonusPercentage = float.Parse(config.RewardBonusPercentage);
			}
			result = Mathf.RoundToInt(initialBonus * bonusPercentage);
			return result;
		}
		private void Start()
		{
			base.Start();
			if (this.tapButton == null)
			{
				FenleLix.LogError(ERR_NULL_TAP_BUTTON, 0);
			}
			if (this.iconParent == null)
			{
				FenleLix.LogError(ERR_NULL_POST_BONUS_PARENT, 0);
			}
			this.SetPopupIcon();
		}
		private void Awake()
		{
			base.Awake();
			// Clears listeners added in code so that LoadMapScene is the only runtime handler for
			// the tap.
			this.tapButton.onClick.RemoveAllListeners();
			this.tapButton.onClick.AddListener(this.LoadMapScene);
		}
	}
}
