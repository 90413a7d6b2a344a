/*
 * Drives the screens around a match-3 level. It reacts to the Match3Controller's end-of-game
 * events (out of moves, bubble escaped, game over by shuffle, win) by showing banners, popups and
 * an animated concierge character, then hands control to strategy objects for retry, tutorial,
 * shuffle and return to the map. Start calls Init, which picks those strategies from the active
 * game contexts, subscribes to the controller's events and sets the back key to open the give-up
 * popup. Most popups follow one pattern: switch to the popup audio snapshot, show the popup by id,
 * turn off board touch on show and turn it back on when it hides. Touch state, the concierge
 * instance and four vignette audio handles are shared across these flows, and the handles are
 * paused and resumed with application focus and pause.
 */
using UnityEngine;
using FendaDex;

using DG.Tweening;
using UnityEngine.SceneManagement;
using Match3.Event;
using Match3.Shop;
using ModularBundle;
using Valroren;
using FendaDex.Ads;
using Valroren.Skins;
using Valroren.Ads;
using Valroren.HUD;
using Valroren.ProgressionHUD;
using Valroren.UI;
using Valroren.SpecialEvents;
using Valroren.ScreenFlow;
using Valroren.Analytics;
using Valroren.CityBuilding;
using Valroren.TPUI;
using FendaDex.Ads.AdRewarded;
using FendaDex.Events;

namespace Match3
{
    public class Match3ScreenFlowController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other components can reach the controller from their Start onward.
        /// </summary>
        public static Match3ScreenFlowController instance { get; private set;}

        /// <summary>
        /// Reset to false in Init. This class only resets it and never reads it.
        /// </summary>
        public bool loggedSpecialOffer {get; set;}

        private FendaDex.Ads.AdLocation adLocation;

        /// <summary>
        /// Scene instance of the concierge, created from characterPrefab by ShowConcierge. A
        /// destroyed instance compares equal to null in Unity, so after HideConcierge destroys it,
        /// the next ShowConcierge creates a new one.
        /// </summary>
        private Match3CharacterMoodController _characterPrefab;

        /// <summary>
        /// SimpleInOutAnimation taken from the concierge instance. It drives the show and hide
        /// animations, and the hide flows destroy its GameObject.
        /// </summary>
        private SimpleInOutAnimation _conciergeAnimation;

        private GameObject _loseLifeBalloon;

        /// <summary>
        /// Seconds handed to ScreenManager.LoadScene together with the loading screen prefab.
        /// </summary>
        public float loadingTime = 3f;

        [Header("Match3 Background")] public BgFadeOutAnimationController bgFadeOutFX;

        [Header("Loading Screen")] public LoadingScreen loadingScreenPrefab;

        /// <summary>
        /// Delay in seconds before the game-over and goals banners hide themselves.
        /// ShowGameOverBanner sets it to zero for the bubble-escaped banner, and the field keeps
        /// that value for later banners.
        /// </summary>
        [Header("Banners")] public float bannerTime = 1f;

        [Header("Concierge")] public Match3CharacterMoodController characterPrefab;

        public GameObject loseLifeBallon;

        /// <summary>
        /// Location tag sent with the three boosters granted when the not-enough-booster popup is
        /// accepted.
        /// </summary>
        private const string PLAYER_BOUGHT_GAME_BOOSTER_LOCATION = "kPlayerBought";

        /// <summary>
        /// The string constants below are popup and banner ids passed to ScreenManager.ShowPopup.
        /// </summary>
        private const string NOT_ENOUGH_BOOSTER_POPUP_ID = "notEnoughBoosterPopup";

        private const string OUT_OF_MOVES_POPUP_ID = "outOfMoves";

        private const string WATCH_WHOLE_VIDEO_POPUP_ID = "watchWholeVideo";

        private const string GAMEOVER_POPUP_ID = "gameOver";

        private const string GAMEOVER_BANNER_ID = "gameOverBanner";

        private const string BUBBLE_GAMEOVER_BANNER_ID = "bubbleGameOverBanner";

        private const string GIVEUP_POPUP_ID = "giveUp";

        private const string ALL_GOALS_COMPLETED_BANNER_ID = "allGoalsCompletedBanner";

        private const string MATCH3_TUTORIAL_POPUP_ID = "match3Tutorial";

        private const string POST_BONUS_POPUP_ID = "postBonus";

        private const string SUGGESTION_POPUP_ID = "suggestion";

        /// <summary>
        /// Init stores the three event handlers in these fields so that OnDestroy can unsubscribe
        /// the same delegate instances. A new lambda would not match and would not be removed.
        /// </summary>
        private System.Action _openGameOverPopupByShuffle;

        private System.Action _openOutOfMovesPopup;

        private System.Action _openBubbleEscapedPopup;

        private GiveUpPopup _giveUpPopup;

        private bool playerGaveUp;

        private BoardAnimationController _animationController;

        private Match3Statistics statistics;

        private Match3Controller _match3Controller;

        private TPAudioHandle _vignetteHandleWin;

        private TPAudioHandle _vignetteHandleNoMoreMoves;

        private TPAudioHandle _vignetteHandleLose;

        private TPAudioHandle _vignetteHandleEndGame;

        private IMatch3TutorialFlow _tutorialFlowStrategy;

        private IMatch3GoToMap _goToMapStrategy;

        private IMatch3RetryFlow _retryFlowStrategy;

        private IMatch3ShuffleFlow _shuffleFlowStrategy;

        private IMatch3PlayerStatusSetup _playerStatusSetup;

        private IRewardedAds adMediator;

        private IncentivizedAdMediatorWrapper adWrapperMediator;

        /// <summary>
        /// Selects the banner in ShowGameOverBanner. BUBBLE_ESCAPED gets its own banner with no
        /// timed hide, and every other value gets the standard game-over banner.
        /// </summary>
        public enum EndGameType
        {
            OUT_OF_MOVES,
            BUBBLE_ESCAPED,
            SHUFFLED_ENOUGH
        }

        /// <summary>
        /// Unpauses the match and pauses every DOTween tween before the scene switch. The Play
        /// button of the game-over popup uses this with "Match3" to restart the level.
        /// </summary>
        public void LoadScreen(string sceneName)
        {
            _match3Controller.Unpause();
            DOTween.PauseAll();
            ScreenManager.instance.LoadScene(sceneName, loadingTime, loadingScreenPrefab);
        }

        public void PlayEndGameSFX()
        {
            // Resolves the skinned audio key first, so the sound that plays depends on the current
            // audio skin. The handle is kept so it can be paused with the other vignettes.
            var skin = SkinManager.GetAudioSkin("sfx_ingame_vignettes_match_finish_endgame");
            _vignetteHandleEndGame = TalriDor.Audio.PlaySound(skin.AudioKey);
        }

        public NotEnoughBoosterPopUp ShowNotEnoughInGameBoosterPopup(BoosterInfo.InGameBoosters booster, Sprite iconSprite = null)
        {
            // The popup snapshot fades in over 0.5 seconds. The OnHide handler below switches back
            // to the default snapshot over 0.3 seconds.
            AudioManager.TransitionToPopupSnapshot(0.5f);
            var notEnoughBoosterPopUp = ScreenManager.instance.ShowPopup<NotEnoughBoosterPopUp>(NOT_ENOUGH_BOOSTER_POPUP_ID);
            if (notEnoughBoosterPopUp == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: notEnoughBoosterPopUp is null");
            }

            notEnoughBoosterPopUp.SetUpPopup(booster, iconSprite);

            // Accepting grants three of the requested in-game booster.
            notEnoughBoosterPopUp.OnAcceptEventHandler += () =>
            {
                PlayerStatus.UpdateInGameBooster(booster, 3, PLAYER_BOUGHT_GAME_BOOSTER_LOCATION);
            };

            notEnoughBoosterPopUp.OnShow += OnShowPopUp;

            notEnoughBoosterPopUp.OnHide += () =>
            {
                OnHidePopUp();
                AudioManager.TransitionToDefaultSnapshot(0.3f);
            };


            return notEnoughBoosterPopUp;
        }

        /// <summary>
        /// Out-of-moves flow: accepting activates the end-game booster and resumes play, while
        /// declining may first show a bundle offer and then ends the level through CheckForRetry.
        /// Either way, touch is turned back on.
        /// </summary>
        public OutOfMovesPopUp ShowOutOfMovesPopup()
        {
            AudioManager.TransitionToPopupSnapshot(0.5f);
            var outOfMovesPopup = ScreenManager.instance.ShowPopup<OutOfMovesPopUp>(OUT_OF_MOVES_POPUP_ID);
            if (outOfMovesPopup == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: Null out of moves popup");
            }

            // The no-more-moves vignette handle is overwritten here. ShowGameOverBanner sets the
            // same field earlier in the same flow.
            outOfMovesPopup.OnShow += () => {
                _vignetteHandleNoMoreMoves = TalriDor.Audio.PlaySound("sfx_ingame_vignettes_match_finish_no_more_moves");
                OnShowPopUp();
            };
            // Shared end of the decline path, used directly or after the bundle popup closes. It
            // re-enables touch and starts the retry flow. Clearing the captured local lets the
            // closures drop their reference to the popup.
            System.Action afterFinishOutOfMovesFlow = () =>
            {
                outOfMovesPopup = null;
                OnHidePopUp();
                CheckForRetry();
            };

            outOfMovesPopup.OnAcceptEventHandler += () =>
            {
                // The accept handler checks the popup's accepted flag. If the flag is false, it
                // only re-enables touch and does not activate the end-game booster.
                if (outOfMovesPopup.accepted)
                {
                    BoosterController.Instance.ActivateEndGameBooster(outOfMovesPopup.outOfMovesProgression);
                    // Called with no callback, so the concierge is destroyed once its hide
                    // animation ends.
                    HideConciergeWithCallback();
                    Match3Controller.instance.SetGameOver(false);
                    Match3Controller.instance.SetTouchInteraction(true);
                }

                OnHidePopUp();
            };

            outOfMovesPopup.OnDeclineEventHandler += () =>
            {
                // A bundle is offered only when none is already running and CheckAvailableOffer
                // returns one. Otherwise the level ends at once.
                if (!ModularBundleManager.instance.HasExistentOffer())
                {
                    ActiveBundleOfferConfig bundleData = ModularBundleManager.instance.CheckAvailableOffer();
                    if (bundleData != null)
                    {
                        // With a callback, the concierge is hidden but kept. The bundle popup
                        // opens only after the hide animation finishes.
                        HideConciergeWithCallback(() =>
                        {
                            // The bundle popup takes over the screen, so the back-key handler
                            // pushed for this flow is removed here, before the popup pushes its own.
                            TPBackKeyManager.DeRegisterBackKeyEvent();
                            ModularBundleManager.instance.ShowAndStartActiveOffer(bundlePopup =>
                            {
                                ModularBundlePopupBase modularBundlePopup = bundlePopup.GetComponent<ModularBundlePopupBase>();
                                System.Action onDone = () =>
                                {
                                    afterFinishOutOfMovesFlow();
                                };
                                // The same onDone is passed as all three Setup callbacks, so every
                                // way the bundle popup closes ends the out-of-moves flow the same
                                // way.
                                modularBundlePopup.Setup(onDone, onDone, onDone);
                            });
                        });
                        return;
                    }
                }

                afterFinishOutOfMovesFlow();
            };

            // Each hide pushes a back-key handler with an empty body.
            outOfMovesPopup.OnHide += () => {
                TPBackKeyManager.RegisterBackKeyEvent(() =>
                {
                });
            };
            

            // Shown after the handlers are attached, with no lose-life balloon and with the show
            // animation replayed if the concierge already exists.
            ShowConcierge(Match3CharacterMoodAnimationTypes.OutOfMoves, false, true);

            return outOfMovesPopup;
        }

        /// <summary>
        /// Shows the popup without attaching any handlers or audio changes. The caller wires up its
        /// behavior.
        /// </summary>
        public WatchWholeVideoPopup ShowWatchVideoPopup()
        {
            var watchWholeVideoPopup =
                ScreenManager.instance.ShowPopup<WatchWholeVideoPopup>(WATCH_WHOLE_VIDEO_POPUP_ID);
            if (watchWholeVideoPopup == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: watch whole video popup is null!");
            }

            return watchWholeVideoPopup;
        }

        public GameOverPopup ShowGameOverPopup()
        {
            var adLocation = new FendaDex.Ads.AdLocation(GameOverPopup.ADS_LOCATION_SCREEN);

            AudioManager.TransitionToPopupSnapshot(0.5f);
            var gameOverPopup = ScreenManager.instance.ShowPopup<GameOverPopup>(GAMEOVER_POPUP_ID);
            if (gameOverPopup == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: Null game over popup!");
            }

            // The rewarded-video option is turned off before the popup shows.
            gameOverPopup.EnableRewardVideoOption(false);

            gameOverPopup.OnShow += OnShowPopUp;

            gameOverPopup.OnShow += () =>
            {
                _vignetteHandleLose = TalriDor.Audio.PlaySound("sfx_ingame_vignettes_match_finish_lose");
            };

            // Hiding the popup cancels any pending request on the rewarded-ad wrapper.
            gameOverPopup.OnHide += () => { 
                adWrapperMediator.CancelRequest();
            };

            // Play restarts the level. It blocks further input and removes the map handlers from
            // back key and refuse, so neither can start a map load while the Match3 scene reloads.
            gameOverPopup.OnPlay += () =>
            {
                gameOverPopup.SetInteractable(false);
                gameOverPopup.OnBackKey -= ShowInterstitialAndGoToMap;
                gameOverPopup.OnRefuse -= ShowInterstitialAndGoToMap;
                LoadScreen("Match3");
            };

            gameOverPopup.OnBackKey += ShowInterstitialAndGoToMap;
            gameOverPopup.OnHide += HideConcierge;
            // Refuse shows an interstitial and loads the map once the ad completes, then hides the
            // concierge. Back key only triggers the interstitial and map load.
            gameOverPopup.OnRefuse += ShowInterstitialAndGoToMap;
            gameOverPopup.OnRefuse += HideConcierge;
            
            // The game-over concierge is the only call here that asks for the lose-life balloon.
            ShowConcierge(Match3CharacterMoodAnimationTypes.GameOver, true, true);

            return gameOverPopup;
        }

        public SuggestionBoosterPopup ShowSuggestionBoosterPopup(BoosterHint.BoosterPossible hintOfferBooster)
        {
            // The concierge is shown before the popup. The popup is then initialised with the
            // offered booster.
            ShowConcierge(Match3CharacterMoodAnimationTypes.SuggestionBooster, false, true);
            AudioManager.TransitionToPopupSnapshot(0.5f);
            var suggestionBoosterPopup = ScreenManager.instance.ShowPopup<SuggestionBoosterPopup>(SUGGESTION_POPUP_ID);

            suggestionBoosterPopup.Init(hintOfferBooster);

            FenleLix.Assert(suggestionBoosterPopup != null, "Match3ScreenFlow: Null suggestion Booster popup!");
            return suggestionBoosterPopup;
        }

        public FendaDex.TPScreenBase ShowGameOverBanner(
            System.Action actionOnFinish,
            EndGameType endgameType = EndGameType.OUT_OF_MOVES)
        {
            // The banner path uses a 0.8-second snapshot fade, longer than the 0.5 seconds used by
            // popups.
            AudioManager.TransitionToPopupSnapshot(0.8f);
            FendaDex.TPScreenBase banner;
            switch (endgameType)
            {
                case EndGameType.BUBBLE_ESCAPED:
                    banner = ScreenManager.instance.ShowPopup(BUBBLE_GAMEOVER_BANNER_ID);
                    // Zero makes the OnShow handler skip the delayed Hide, so the bubble-escaped
                    // banner stays up until something else hides it.
                    bannerTime = 0f;
                    if (banner == null)
                    {
                        FenleLix.LogError("Match3ScreenFlowController: banner is null");
                    }

                    break;
                default:
                    banner =
                        ScreenManager.instance.ShowPopup(GAMEOVER_BANNER_ID);
                    if (banner == null)
                    {
                        FenleLix.LogError("Match3ScreenFlowController: banner is null");
                    }

                    break;
            }

            // actionOnFinish runs when the banner hides. In Init it opens the out-of-moves popup
            // or calls CheckForRetry. It is called without a null check.
            banner.OnHide += () => {
                actionOnFinish();
                AudioManager.TransitionToDefaultSnapshot(0.8f);
            };

            banner.OnShow += () =>
            {
                _vignetteHandleNoMoreMoves = TalriDor.Audio.PlaySound("sfx_ingame_vignettes_match_finish_no_more_moves");
                Match3Controller.instance.SetTouchInteraction(false);
                // Example: with the default bannerTime of 1, the banner hides one second after
                // showing. Its OnHide handler then runs actionOnFinish.
                if (bannerTime > 0)
                {
                    FenviZo.RunWithDelay(bannerTime, () =>
                    {
                        banner.Hide();
                    });
                }
            };


            return banner;
        }

        /// <summary>
        /// Pauses the match while the popup is up. Continue closes it and unpauses. Give up marks
        /// the level as quit and, once the popup hides, runs CheckForRetry with the match left
        /// paused.
        /// </summary>
        public PopupBase ShowGiveUpPopup()
        {
            AudioManager.TransitionToPopupSnapshot(0.5f);
            _match3Controller.Pause();
            var popup = ScreenManager.instance.ShowPopup<GiveUpPopup>(GIVEUP_POPUP_ID);
            if (popup == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: popup is null");
            }

            popup.OnShow += OnShowPopUp;
            popup.OnHide += () => {
                OnHidePopUp();
                // After giving up, the match stays paused because the retry flow takes over.
                if (!popup.gaveUp)
                {
                    _match3Controller.Unpause();
                }
                AudioManager.TransitionToDefaultSnapshot(0.5f);
            };

            popup.OnContinue += () =>
            {
                popup.HidePopUp();
            };

            popup.OnGiveUp += () =>
            {
                statistics.GameLevelFinishedEvent.didQuit = true;
                playerGaveUp = true;
                // Added after the first OnHide handler, so touch and audio are restored before the
                // retry flow starts.
                popup.OnHide += CheckForRetry;
                popup.Hide();
            };

            return popup;
        }

        /// <summary>
        /// Opens at most one give-up popup per controller. The field is set on the first call, and
        /// nothing in this class clears it, so later back-key presses do nothing.
        /// </summary>
        public void ShowGiveUp()
        {
            if (_giveUpPopup == null)
            {
                _giveUpPopup = ShowGiveUpPopup() as GiveUpPopup;
            }
        }

        /// <summary>
        /// Shown when all goals are met. It plays the win vignette, starts the bonus loop when that
        /// vignette stops (if the controller says a bonus should run), and hides itself and the
        /// concierge after bannerTime seconds.
        /// </summary>
        public FendaDex.TPScreenBase ShowGoalsCompletedBanner(System.Action actionOnFinish)
        {
            AudioManager.TransitionToPopupSnapshot(0.5f);
            FendaDex.TPScreenBase banner = 
                ScreenManager.instance.ShowPopup(ALL_GOALS_COMPLETED_BANNER_ID);
            if (banner == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: banner is null");
            }

            banner.OnHide += () =>
            {
                if (actionOnFinish != null)
                {
                    actionOnFinish();
                }
            };

            banner.OnShow += () => {
                _vignetteHandleWin = TalriDor.Audio.PlaySound("sfx_ingame_vignettes_match_finish_win", true);
                // Runs when the win vignette's handle stops. The controller decides through
                // ShouldExecuteBonus whether the bonus loop plays.
                _vignetteHandleWin.OnStop += () =>
                {
                    if (_match3Controller.ShouldExecuteBonus())
                    {
                        _match3Controller.PlayBonusLoop();
                    }
                };

                FenviZo.RunWithDelay(bannerTime, () =>
                {
                    HideConcierge();
                    banner.Hide();
                });
            };
            // Not animated: the first call creates the concierge, and later calls only re-parent
            // it to the overlay canvas.
            ShowConcierge(Match3CharacterMoodAnimationTypes.GoalsCompleted, false, false);
            return banner;
        }

        /// <summary>
        /// Subscribed to OnEndGameWin. It prepares a rewarded-ad request, then waits for the
        /// background fade to finish before showing the post-bonus popup with a double-reward
        /// option.
        /// </summary>
        public void ShowPostBonusPopup()
        {
            var adLocation = new FendaDex.Ads.AdLocation("PostBonus");

            // The second callback looks up the already shown post-bonus popup and turns the
            // double-reward option off.
            adWrapperMediator.CreateRequest(adLocation, () => { }, () =>
            {
                var postBonus = ScreenManager.instance.GetShownPopup<PostBonusPopup>(POST_BONUS_POPUP_ID);
                if (postBonus == null)
                {
                    FenleLix.LogError("Match3ScreenFlowController: postBonus is null");
                    return;
                }
                postBonus.ShowDoubleReward(false);
            });

            // Each call adds another handler to the fade's OnAnimationFinished. The handler is
            // attached before the fade object is activated below.
            bgFadeOutFX.OnAnimationFinished += () =>
            {
                var postBonus = ScreenManager.instance.ShowPopup<PostBonusPopup>(POST_BONUS_POPUP_ID);
                if (postBonus == null)
                {
                    FenleLix.LogError("Match3ScreenFlowController: postBonus is null");
                }
                // The double-reward button is shown only if the ad wrapper reports an available ad
                // at this moment.
                var adAvailable = adWrapperMediator.HasAvailableAd();
                postBonus.ShowDoubleReward(adAvailable);

                postBonus.OnShow += () =>
                {
                    OnShowPopUp();

                    instance.PlayEndGameSFX();
                };

                postBonus.CancelAdRequested += (object sender, System.EventArgs e) => {
                    adWrapperMediator.CancelRequest();
                };

                postBonus.ShowAdRequested += (sender, e) =>
                {
                    // Watching the ad hands the popup's OnVideoFinished to the wrapper as the
                    // completion callback.
                    adWrapperMediator.ShowAd(postBonus.OnVideoFinished);
                };

                // From here, the back key hides the concierge and loads the map instead of opening
                // the give-up popup.
                TPBackKeyManager.RegisterBackKeyEvent(() =>
                {
                    HideConcierge();
                    LoadMapScene();
                });
                postBonus.gameObject.SetActive(true);
                ShowConcierge(Match3CharacterMoodAnimationTypes.PostBonus, false, false);
            };

            bgFadeOutFX.gameObject.SetActive(true);
        }

        /// <summary>
        /// Creates the concierge under the overlay canvas on the first call, or reuses the instance
        /// on later calls. It then brings the concierge to the front and sets its mood animation.
        /// </summary>
        public void ShowConcierge(Match3CharacterMoodAnimationTypes animationType, bool showLoseLifeBalloon, bool animated)
        {
            ScreenManager screenManager = ScreenManager.instance;
            Canvas overlayCanvas = screenManager.overlayCanvas;
            if (_characterPrefab == null)
            {
                // On creation, the animated flag is ignored. The instance shows with whatever the
                // component does on its own.
                _characterPrefab = TalriDor.InstanceManager.InstantiateAs<Match3CharacterMoodController>(characterPrefab.gameObject, overlayCanvas.transform);
                if (_characterPrefab == null)
                {
                    FenleLix.LogError("Match3ScreenflowController: Concierge skeletonGraphic is null");
                }

                _conciergeAnimation = _characterPrefab.GetComponent<SimpleInOutAnimation>();
                if (_conciergeAnimation == null)
                {
                    FenleLix.LogError("Match3ScreenflowController: Concierge skeletonGraphic is null");
                }
                // On the first call, the balloon is created only when the show animation finishes,
                // and the flag is cleared so the check below does not create a second one right
                // away.
                if (showLoseLifeBalloon == true)
                {
                    showLoseLifeBalloon = false;
                    _conciergeAnimation.OnFinishedShow += () =>
                    {
                        _loseLifeBalloon = TalriDor.InstanceManager.Instantiate(loseLifeBallon, _characterPrefab.transform);
                    };
                }
            }
            else if(animated == true)
            {
                // Replays the show animation on the existing instance, for example after
                // HideConciergeWithCallback hid it without destroying it.
                _conciergeAnimation.Show(0, false);
            }
            else
            {
                // Re-parents to the overlay canvas and restores the local position, so the
                // concierge keeps its place relative to the canvas.
                var charPos = _characterPrefab.transform.localPosition;
                _characterPrefab.transform.SetParent(overlayCanvas.transform);
                _characterPrefab.transform.localPosition = charPos;
            }

            // On calls after the first, the balloon is created at once as a child of the
            // concierge, so it is destroyed along with the concierge.
            if (showLoseLifeBalloon)
            {
                _loseLifeBalloon = TalriDor.InstanceManager.Instantiate(loseLifeBallon, _characterPrefab.transform);
            }
            // Unity UI draws later siblings on top, so this keeps the concierge above the other
            // overlay-canvas children.
            _conciergeAnimation.transform.SetAsLastSibling();
            _characterPrefab.SetSkeletonAnimation(animationType);

        }

        public void HideConcierge()
        {
            HideConciergeWithCallback();
        }

        /// <summary>
        /// With no callback, the concierge and balloon are destroyed once hidden. With a callback,
        /// only the callback runs and the object stays for reuse. Each call adds another
        /// OnFinishedHide handler, which runs once.
        /// </summary>
        public void HideConciergeWithCallback(System.Action onFinishHideAction = null)
        {
            // Does nothing when no concierge has been created. Once the object is destroyed,
            // Unity's null check also returns true.
            if (_conciergeAnimation != null)
            {
                _conciergeAnimation.Hide(0f, false);
                // Each call captures its own flag, so this handler acts at most once even if
                // OnFinishedHide fires again.
                bool handled = false;
                _conciergeAnimation.OnFinishedHide += () =>
                {
                    if (handled)
                    {
                        return;
                    }
                    handled = true;
                    if (onFinishHideAction == null)
                    {
                        TalriDor.InstanceManager.Destroy(_conciergeAnimation.gameObject);
                        if (_loseLifeBalloon != null)
                        {
                            TalriDor.InstanceManager.Destroy(_loseLifeBalloon);
                        }
                    }
                    else
                    {
                        onFinishHideAction();
                    }
                };
            }

        }

        public Match3TutorialPopup ShowTutorialPopup(Match3TutorialPopup.TutorialType tutorialType)
        {
            var tutorialPopup = ScreenManager.instance.ShowPopup<Match3TutorialPopup>(MATCH3_TUTORIAL_POPUP_ID);
            tutorialPopup.SetTutorialPopup(tutorialType);

            // The event is dispatched after the popup is configured, carrying the same tutorial
            // type.
            TPEventManager.DispatchEvent(new Match3ShowTutorialPopupEvent(tutorialType));

            return tutorialPopup;
        }

        public void ShowInterstitialAndGoToMap()
        {
            // The map loads from the ad's completion callback, so the scene changes only after the
            // interstitial flow returns.
            TalriDor.Ads.Interstitial.ShowAd(
                new FendaDex.Ads.AdLocation("EndGameScreen"),
                () => LoadMapScene());
        }

        public void LoadMapScene()
        {
            // The map transition depends on the strategy chosen in DefineStrategies for the active
            // game context.
            _goToMapStrategy.GoToMap();
        }

        /// <summary>
        /// Overload matching the SceneManager.sceneLoaded signature, so Init can subscribe it.
        /// Every scene load pauses the vignettes.
        /// </summary>
        private void StopAllHandles(Scene scene, LoadSceneMode sceneMode)
        {
            StopAllHandles();
        }

        /// <summary>
        /// Pauses rather than stops, so ResumeHandle can continue the sound later. Null and
        /// non-playing handles are skipped.
        /// </summary>
        void StopHandle(TPAudioHandle handle)
        {
            if (handle != null && handle.IsPlaying())
            {
                handle.Pause();
            }
        }

        void ResumeHandle(TPAudioHandle handle)
        {
            // Only paused handles resume, so sounds that finished or never started stay silent.
            if (handle != null && handle.IsPaused())
            {
                handle.Resume();
            }
        }

        /// <summary>
        /// Stops the vignette handles. Executed on sceneLoaded (Will stop any vignette)
        /// </summary>
        void StopAllHandles()
        {
            StopHandle(_vignetteHandleEndGame);
            StopHandle(_vignetteHandleLose);
            StopHandle(_vignetteHandleNoMoreMoves);
            StopHandle(_vignetteHandleWin);
        }

        void ResumeAllHandles()
        {
            ResumeHandle(_vignetteHandleWin);
            ResumeHandle(_vignetteHandleEndGame);
            ResumeHandle(_vignetteHandleNoMoreMoves);
            ResumeHandle(_vignetteHandleLose);
        }

        /// <summary>
        /// Ends the level as not finished. Analytics are logged before statistics.Reset, so the
        /// events still carry this level's data. The active strategy then decides what retry looks
        /// like.
        /// </summary>
        private void CheckForRetry()
        {
            Match3Statistics.Instance.SetLevelFinishedStatus(false);

            GoalsManager.instance.LogGoalsAnalytics();
            statistics.LogGameLevelFinishEvents();
            statistics.Reset();

            _retryFlowStrategy.TriggerRetryFlow();
        }

        void DefineStrategies()
        {
            // Walks every GameContext value in enum order and assigns strategies for each active
            // one. If several are active, the last one in that order overwrites the others.
            foreach(GameContext gameContext in System.Enum.GetValues(typeof(GameContext))) {
                if(GameContextController.instance.IsContextActive(gameContext))
                {
                    switch(gameContext)
                    {
                        case GameContext.EVENT_PARALLEL_PROGRESSION:
                        _tutorialFlowStrategy = new ParallelProgressionMatch3TutorialFlow(this);
                        _goToMapStrategy = new ParallelProgressionMatch3ToMap(this);
                        _retryFlowStrategy = new ParallelProgressionRetryFlow(this);
                        // Both shuffle strategies get a callback that ends the level through
                        // CheckForRetry.
                        _shuffleFlowStrategy = new ParallelProgressionShuffleFlow(this, () => 
                        {
                            CheckForRetry();
                        });
                        _playerStatusSetup = new ParallelProgressionMatch3PlayerStatus();

                        // Only the parallel-progression context loads the current event manager's
                        // audio configs.
                        ParallelProgressionEventManager _eventManager = TPSingleton<SpecialEventsManager>.Instance.CurrentParallelEventManager;
                        _eventManager.LoadAudioConfigs();
                        break;

                        // The default label shares the DEFAULT body, so an active context with no
                        // case of its own gets the default strategies.
                        default:
                        case GameContext.DEFAULT:
                        _tutorialFlowStrategy = new DefaultMatch3TutorialFlow(this);
                        _goToMapStrategy = new DefaultMatch3ToMap(this);
                        _retryFlowStrategy = new DefaultRetryFlow(this);
                        _shuffleFlowStrategy = new DefaultShuffleFlow(this, () => 
                        {
                            CheckForRetry();
                        });
                        _playerStatusSetup = new DefaultMatch3PlayerStatus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called from Start. Strategies must be defined before the tutorial and player-status
        /// setups run, and before any end-game event can call them.
        /// </summary>
        private void Init()
        {
            playerGaveUp = false;
            _match3Controller = Match3Controller.instance;

            statistics = Match3Statistics.Instance;
            _animationController = BoardAnimationController.instance;

            DefineStrategies();

            // A win triggers ShowPostBonusPopup directly, without waiting for board animations.
            _match3Controller.OnEndGameWin += ShowPostBonusPopup;

            _openGameOverPopupByShuffle = () =>
            {
                // Waits until no board animation is running, then turns off touch and hands the
                // game-over-by-shuffle case to the shuffle strategy.
                FenviZo.RunWhenCondition(
                    () => !_animationController.IsAnyAnimationRunning(),
                    () =>
                    {
                        OnShowPopUp();
                        _shuffleFlowStrategy.TriggerShuffleFlow();
                    });
            };
            _match3Controller.OnGameOverByShuffle += _openGameOverPopupByShuffle;

            _openOutOfMovesPopup = () =>
            {
                FenviZo.RunWhenCondition(
                    () => !_animationController.IsAnyAnimationRunning(),
                    () =>
                    {
                        OnShowPopUp();
                        // Out of moves: the game-over banner shows first, and its OnHide opens the
                        // out-of-moves popup.
                        ShowGameOverBanner(() => {
                            ShowOutOfMovesPopup();
                        }, EndGameType.OUT_OF_MOVES);
                    });
            };
            _match3Controller.OnOutOfMoves += _openOutOfMovesPopup;

            _openBubbleEscapedPopup = () =>
            {
                FenviZo.RunWhenCondition(
                    () => !_animationController.IsAnyAnimationRunning(),
                    () =>
                    {
                        OnShowPopUp();
                        // Bubble escaped: the banner has no timed hide, and once it hides, the
                        // level ends through CheckForRetry.
                        ShowGameOverBanner(() => {
                            CheckForRetry();
                        }, EndGameType.BUBBLE_ESCAPED);
                    });
            };
            _match3Controller.OnBubbleEscaped += _openBubbleEscapedPopup;

            HUDElement hudElem = HUDController.instance.GetInstantiatedElement("TopBar");
            HUDTopBar hudTopBar = hudElem.GetComponent<HUDTopBar>();
            // The top bar's buttons are turned off while this controller runs the match screen.
            hudTopBar.DisableButtons();

            SceneManager.sceneLoaded += StopAllHandles;
            _tutorialFlowStrategy.InitTutorial();
            _playerStatusSetup.Setup();

            // By default, the back key opens the give-up popup. The out-of-moves and post-bonus
            // flows push their own handlers.
            TPBackKeyManager.SetDefaultAction(this.ShowGiveUp);

            loggedSpecialOffer = false;

            // The rewarded-ad wrapper is created last in Init. Popup handlers and
            // ShowPostBonusPopup use it later.
            adWrapperMediator = IncentivizedAdMediatorWrapper.CreateWithTalriDor();
            if (adWrapperMediator == null)
            {
                FenleLix.LogError("Match3ScreenFlowController: adMediator is null");
            }
        }

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Init must run before CheckForTutorial, because that strategy is assigned in
        /// DefineStrategies.
        /// </summary>
        void Start()
        {
            Init();
            DOTween.Validate();
            _tutorialFlowStrategy.CheckForTutorial();
        }

        /// <summary>
        /// Losing focus pauses the vignettes, and regaining it resumes those that were paused.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                ResumeAllHandles();
            }
            else
            {
                StopAllHandles();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                StopAllHandles();
            }
            else
            {
                ResumeAllHandles();
            }
        }

        private void OnApplicationQuit()
        {
            StopAllHandles();
        }

        void OnDestroy()
        {
            // Unity's bool conversion is false for a concierge already destroyed by HideConcierge,
            // so it is only destroyed here if still alive.
            if (_characterPrefab)
            {
                TalriDor.InstanceManager.Destroy(_characterPrefab.gameObject);
            }

            // Removes the four controller subscriptions made in Init, using the stored delegates.
            _match3Controller.OnEndGameWin -= ShowPostBonusPopup;
            _match3Controller.OnGameOverByShuffle -= _openGameOverPopupByShuffle;
            _match3Controller.OnOutOfMoves -= _openOutOfMovesPopup;
            _match3Controller.OnBubbleEscaped -= _openBubbleEscapedPopup;
        }

        /// <summary>
        /// Called when popups and banners show, and before the game-over flows start, so the board
        /// cannot be played underneath them.
        /// </summary>
        void OnShowPopUp()
        {
            _match3Controller.SetTouchInteraction(false);
        }

        /// <summary>
        /// Restores board touch when a popup hides or a flow ends with the player back on the
        /// board.
        /// </summary>
        void OnHidePopUp()
        {
            _match3Controller.SetTouchInteraction(true);
        }
    }
}
