/*
 * Controls the map scene's popups. It opens each popup by its string id through ScreenManager,
 * wires the popup's events, and routes the pre-game, lives, shop, rewarded-video, bundle, quit and
 * rating flows. As a MonoBehaviour singleton, its Awake registers it, resets per-session player
 * state, sets the quit popup as the back-key default, and creates the placeholder-home flow. Start
 * begins the looping map music, which the rewarded-video flow pauses and resumes and OnDestroy
 * stops. Start then schedules the rating and lives popups. Several entry points check whether a
 * popup with the same id is already shown before opening another.
 */
using System;
using System.Linq;
using CityBuilding;
using CityBuilding.Narrative;
using DG.Tweening;
using Valroren;
using ModularBundle;
using Valroren.CityBuilding;
using Valroren.DailyReward;
using Valroren.ScreenFlow;
using Valroren.SpecialEvents;
using TouchScript;
using FendaDex;
using UnityEngine;
using Object = System.Object;

namespace Match3
{
    public class MapScreenFlowController : MonoBehaviour
    {
        public LoadingScreen loadingScreenPrefab;
        public float loadingTime = 3.0f;

        public FakeHomeScreenFlow FakeHomeScreenFlow;

        static MapScreenFlowController _instance;

        public const string ENTER_YOUR_NAME_POPUP_ID = "enterYourNamePopup";
        public const string NOT_ENOUGH_SHELLS_POPUP_ID = "notEnoughShellsPopup";
        public const string MISSION_TABLET_POPUP_ID = "missionTabletPopup";
        public const string REWARDED_VIDEO_POPUP_ID = "rewardedVideoPopup";
        public const string REWARD_FEEDBACK_POPUP_ID = "rewardFeedbackPopup";
        public const string WATCH_WHOLE_VIDEO_POPUP_ID = "watchWholeVideoPopup";
        public const string MODULAR_BUNDLE_POPUP_ID = "modularBundlePopup";
        public const string MODULAR_BUNDLE_FEEDBACK_POPUP_ID = "modularBundleFeedbackPopup";
        public const string END_OF_MVP_POPUP_ID = "endOfMVPPopup";
        public const string QUIT_GAME_POPUP_ID = "quitGamePopup";
        public const string DAILY_REWARD_POPUP_ID = "dailyRewardPopup";
        const string PLAYER_BOUGHT_GAME_BOOSTER_LOCATION = "kPlayerBought";
        
        private TPAudioHandle _mapBGMLoop;
        
        /// <summary>
        /// When no controller is registered, the getter creates a host GameObject with this
        /// component. AddComponent runs Awake, whose Init goes through the setter while _instance
        /// is still null, so both assignments store the same component. After that, the setter
        /// keeps the first controller and only logs an error for later ones.
        /// </summary>
        public static MapScreenFlowController instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("MapScreenFlowController");
                    _instance = go.AddComponent<MapScreenFlowController>();
                    if (_instance == null)
                        FenleLix.LogError($"MapScreenFlowController: is null!");
                }

                return _instance;
            }
            set
            {
                if (_instance != null)
                {
                    FenleLix.LogError($"MapScreenFlowController: Should not create another instance");
                    return;
                }

                _instance = value;

            }
        }

        public EnterYourNamePopUp ShowEnterYourNamePopUp()
        {
            var popUp = ScreenManager.instance.ShowPopup<EnterYourNamePopUp>(ENTER_YOUR_NAME_POPUP_ID);
            return popUp;
        }

        /// <summary>
        /// The checks run in order. A player who finished the match-3 content gets the end popup
        /// even with lives left. Otherwise, lives above zero open pre-game and zero lives open the
        /// lives popup.
        /// </summary>
        public void ShowPreGame()
        {
            if (PlayerStatus.GetPlayerFinishedMatch3())
            {
                ShowEndGamePopup();
            }
            else if (PlayerStatus.GetCurrentLives() > 0)
            {
                PreGameScreenFlow.instance.ShowPreGamePopup();
            }
            else
            {
                LivesScreenFlow.instance.ShowLivesPopup(false);
            }
        }

        /// <summary>
        /// doOnHide is handed to ShopScreenFlow; ShowShop passes none.
        /// </summary>
        public ShopPopup ShowShopPopup(Action doOnHide =null)
        {
            var popUp = ShopScreenFlow.instance.ShowShopPopup(doOnHide);
            return popUp;
        }
        
        public void ShowShop()
        {
            ShowShopPopup();
        }


        /// <summary>
        /// The shop is looked up by its "shop" id and hidden only if it is shown.
        /// </summary>
        public void HideShop()
        {
            var shopPopup =
                ScreenManager.instance.GetShownPopup("shop");
            if (shopPopup)
            {
                shopPopup.Hide();
            }
        }

        public MissionTabletPopup ShowMissionTabletPopup()
        {
            var popUp = ScreenManager.instance.ShowPopup<MissionTabletPopup>(MISSION_TABLET_POPUP_ID);

            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: Mission Tablet popup is null!");

            // Runs when hiding begins. If a dialog is about to play, the city HUD is disabled
            // before the tablet finishes hiding.
            popUp.OnBeginHide += () =>
            {
                if (DialogManager.instance.WillPlay)
                {
                    CityBuildingHUDController.instance.DisableHUD();
                }

            };
            return popUp;
        }

        /// <summary>
        /// A finished story takes priority. Otherwise the tablet opens only if it is not already
        /// shown, so repeated taps do not stack copies.
        /// </summary>
        public void ShowMissionTablet()
        {
            if (MissionManager.GetPlayerFinishedStory())
            {
                ShowEndGamePopup();
            }
            else if (ScreenManager.instance.GetShownPopup(MISSION_TABLET_POPUP_ID) == null)
            {
                ShowMissionTabletPopup();
            }
        }

        public NotEnoughShellsPopUp ShowNotEnoughShellsPopup()
        {
            var popup = ScreenManager.instance.ShowPopup<NotEnoughShellsPopUp>(NOT_ENOUGH_SHELLS_POPUP_ID);

            if (popup == null)
                FenleLix.LogError($"MapScreenFlowController: Not Enough Shells popup is null!");
            return popup;
        }

        public RewardedVideoPopup ShowRewardedVidePopup()
        {
            var popUp = ScreenManager.instance.ShowPopup<RewardedVideoPopup>(REWARDED_VIDEO_POPUP_ID);

            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: Rewarded Video Popup is null!");

            // Accepting hides the popup and pauses the map loop for the ad. The ad callback
            // resumes the music in both outcomes. It then shows the reward only if the video
            // finished, and the watch-whole-video popup otherwise.
            popUp.OnAccept += () =>
            {
                popUp.Hide();
                
                _mapBGMLoop.Pause();

                MapAdsManager.instance.ShowVideoAd(finished =>
                {
                    _mapBGMLoop.Resume();

                    if (finished)
                    {
                        ShowReward();
                    }
                    else
                        ShowWatchVideoPopup();
                });
            };

            // Declining and the back key both just hide the popup without granting anything.
            popUp.OnDecline += () =>
            {
                popUp.Hide();
            };

            popUp.OnBackKey += () =>
            {
                popUp.Hide();
            };

            return popUp;
        }

        public RewardPopup ShowRewardPopup()
        {
            var popUp = ScreenManager.instance.ShowPopup<RewardPopup>(REWARD_FEEDBACK_POPUP_ID);

            if(popUp == null)
                FenleLix.LogError($"MapScreenFlow: Reward Feedback popup is null!");

            return popUp;
        }

        public WatchWholeVideoPopup ShowWatchVideoPopup()
        {
            var popup = ScreenManager.instance.ShowPopup<WatchWholeVideoPopup>(WATCH_WHOLE_VIDEO_POPUP_ID);

            if (popup == null)
                FenleLix.LogError($"MapScreenFlowController: Watch Whole Video popup is null!");

            return popup;
        }

        public void ShowRewardedVideo()
        {
            ShowRewardedVidePopup();
        }

        public void ShowReward()
        {
            ShowRewardPopup();
        }

        public void ShowWatchVideo()
        {
            ShowWatchVideoPopup();
        }

        public ModularBundlePopup ShowCurrentModularBundleOffered()
        {
            var popUp = ScreenManager.instance.ShowPopup<ModularBundlePopup>(MODULAR_BUNDLE_POPUP_ID);
            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: Modular Bundle Popup is null!");

            return popUp;
        }

        public DailyRewardsPopup ShowDailyReward()
        {
            var popUp = ScreenManager.instance.ShowPopup<DailyRewardsPopup>(DAILY_REWARD_POPUP_ID);
            return popUp;
        }

        /// <summary>
        /// Opens the bundle popup only if it is not already shown, and the opening sound plays only
        /// in that case. The re-show after a failed purchase passes false to stay silent.
        /// </summary>
        public void ShowModularBundle(bool playSFX =true)
        {
            if (ScreenManager.instance.GetShownPopup(MODULAR_BUNDLE_POPUP_ID) == null)
            {
                if (playSFX)
                {
                    TalriDor.Audio.PlaySound("sfx_interface_popup_bundle_open");   
                }

                ShowCurrentModularBundleOffered();
            }
        }

        public ModularBundleFeedbackPopup ShowModularBundleFeedback(bool isPurchaseSuccessful,
            ModularBundleConfig bundleConfig)
        {
            var popUp = ScreenManager.instance.ShowPopup<ModularBundleFeedbackPopup>(MODULAR_BUNDLE_FEEDBACK_POPUP_ID);
            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: Modular Bundle Feedback is null!");
            popUp.SetFeedbackType(isPurchaseSuccessful, bundleConfig);

            // Nothing follows a successful purchase. After a failed one, the bundle popup is
            // expected to be gone and is reopened silently. If it is still shown,
            // ShowModularBundle opens nothing new.
            popUp.OnHide += () =>
            {
                if (isPurchaseSuccessful)
                {
                    return;
                }

                var bundlePopup = ScreenManager.instance.GetShownPopup(MODULAR_BUNDLE_POPUP_ID);
                if (bundlePopup)
                {
                    FenleLix.LogError(
                        $"MapScreenFlowController: Modular Bundle Popup should be null but it is not!");
                }

                //show bundle again
                ShowModularBundle(false);
            };

            return popUp;
        }

        /// <summary>
        /// Opens the connect reward popup through FacebookScreenFlow only when
        /// "fbConnectRewardFeedbackPopup" is not already shown.
        /// </summary>
        public void ShowFacebookConnectReward()
        {
            if (ScreenManager.instance.GetShownPopup("fbConnectRewardFeedbackPopup") == null)
            {
                FacebookScreenFlow.instance.ShowFacebookConnectRewardPopup();
            }
        }

        public TPScreenBase ShowEndGamePopup()
        {
            var popUp = ScreenManager.instance.ShowPopup(END_OF_MVP_POPUP_ID);
            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: End Of MVP Popup is null!");

            return popUp;
        }

        public QuitGamePopup ShowQuitGamePopup()
        {
            var popUp = ScreenManager.instance.ShowPopup<QuitGamePopup>(QUIT_GAME_POPUP_ID);

            if (popUp == null)
                FenleLix.LogError($"MapScreenFlowController: Quit Game popup is null!");

            // Confirm quits through AppManager; cancel only hides this popup.
            popUp.OnConfirm += AppManager.instance.QuitApp;
            popUp.OnCancel += popUp.HidePopUp;

            return popUp;
        }

        /// <summary>
        /// This is also the back-key default set in Init, so repeated Escape presses with no
        /// registered actions do not open duplicate quit popups.
        /// </summary>
        public void ShowQuitGame()
        {
            if (ScreenManager.instance.GetShownPopup(QUIT_GAME_POPUP_ID) == null)
            {
                ShowQuitGamePopup();
            }
        }

        public void ShowRating()
        {
            //ShowRateGame
            // Not asked again once the player rated or chose never.
            if (PlayerStatus.instance.wonMatch3Stage && !TalriDor.Rating.IsRatingDisable())
            {
                // The won stage is taken as the current stage index minus one. At index 5, stage 4
                // counts as won, and the rating popup is scheduled only if 4 is in
                // Match3Constants.ratingStages.
                int lastStageWon = PlayerStatus.GetCurrentStageIndex() - 1;
                if (Match3Constants.ratingStages.Any(tutorialIndex => tutorialIndex == lastStageWon))
                {
                    ScreenManager.instance.SchedulePopup("ratingPopup");
                }
            }
        }


        /// <summary>
        /// Runs from Awake, so registration and these resets happen before Start. It ends by
        /// creating a fresh FakeHomeScreenFlow for this scene.
        /// </summary>
        void Init()
        {
            instance = this;

            PlayerPrefs.SetString("currentStage", String.Empty);
            
            //Ensure gestures are enabled when coming back from LoadingScreen
            TouchManagerInstance.Instance.enabled = true;
            AudioManager.TransitionToDefaultSnapshot();

            //Register for back key default game over action
            TPBackKeyManager.SetDefaultAction(() =>
            {
                ShowQuitGame();
            });
            
            //Mark that the game did not loose last round since the game restarted
            PlayerStatus.instance.lostMatch3Stage = false;

            //Flush lost levels
            PlayerStatus.instance.ClearMostRecentLostStage();
            
            FakeHomeScreenFlow = new FakeHomeScreenFlow();
        }

        /// <summary>
        /// Rating is scheduled first. When all lives are lost, the HUD is disabled and the lives
        /// popup opens straight away.
        /// </summary>
        void SchedulePopups()
        {
            ShowRating();

            if (PlayerStatus.instance.LostAllLives)
            {
                CityBuildingHUDController.instance.DisableHUD();
                LivesScreenFlow.instance.ShowLivesPopup(false);
            }
        }

        void Awake()
        {
            Init();
        }

        void Start()
        {
            // The handle is kept so the rewarded-video flow can pause and resume the loop and
            // OnDestroy can stop it.
            _mapBGMLoop = TalriDor.Audio.PlaySound("mus_tropicalmatch3_map_loop", true);
            DOTween.Validate();

            SchedulePopups();
        }

        void OnDestroy()
        {
            _mapBGMLoop.Stop();
        }
    }
}
