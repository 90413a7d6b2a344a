/*
 * Drives the Match3 scene through its outcomes and popups, asserting on player values after each
 * button press. Each test wraps its steps in a SavedState: the snapshot is taken when the object
 * is built, and Dispose returns to the map and writes every value back. EnterLevel loads the
 * scene, waits for both controllers and closes any tutorial popup. A test then raises an outcome
 * through Level, waits for popups by id, and answers them with onClick.Invoke or a simulated
 * Escape key. The helpers poll the game with GameWorld.RunUntil and step it with Engine.RunFrames,
 * so each step finishes before the next assertion.
 */
using System;
using System.Linq;
using FendaDex;
using Firebase.Analytics;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valroren.ScreenFlow;
using Xunit;

namespace Tests
{
    // The match-3 level flow: scene "Match3" entered from the map, the level's outcomes
    // raised through Match3Controller, and the popups' buttons.
    public class Match3FlowTests
    {
        public Match3FlowTests()
        {
            // xUnit builds a new instance of the class for each fact, so the world is started
            // before every test, ahead of any PlayerStatus or scene access.
            GameWorld.Start();
        }

        // Lives, soft currency, stage and the life at stake, restored at the end of each test.
        sealed class SavedState : IDisposable
        {
            /// <summary>
            /// Field initializers run when `new SavedState()` executes at the top of a using block,
            /// so all values are read before the test changes anything.
            /// </summary>
            readonly int lives = PlayerStatus.GetCurrentLives();
            readonly int coins = PlayerStatus.GetCurrentSC();
            /// <summary>
            /// The fallbacks 1 and 0 are used when a key is missing, and Dispose writes them back,
            /// so a missing key ends up stored with that value.
            /// </summary>
            readonly int stage = PlayerPrefs.GetInt(PlayerStatus.STAGE_INDEX_KEY, 1);
            readonly int atStake = PlayerPrefs.GetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0);
            readonly int tries = PlayerStatus.GetNumberOfTimesOnActualLevel();
            readonly int shells = PlayerStatus.GetCurrentShells();
            readonly bool wonStage = TPSingleton<PlayerStatus>.Instance.wonMatch3Stage;
            readonly bool lostAllLives = TPSingleton<PlayerStatus>.Instance.LostAllLives;
            readonly int popsicles = PlayerStatus.GetInGameBoosterAmount(BoosterInfo.InGameBoosters.POPSICLE);
            /// <summary>
            /// Holds one lock flag per SuggestionBoosters entry in the same order, because Dispose
            /// pairs the two arrays by index.
            /// </summary>
            readonly bool[] locked = SuggestionBoosters.Select(PlayerStatus.IsBoosterLocked).ToArray();

            public void Dispose()
            {
                // Rewarded videos stop closing early before anything else runs, so a test that
                // turned this on does not carry it into later tests.
                GameWorld.SetRewardedVideosClosedEarly(false);
                // The level is left before values are restored, so the Match3 scene is no longer
                // active when lives and currency are written back.
                BackToMap();
                GameWorld.SetLives(lives);
                PlayerStatus.SetCurrentSC(coins, "test");
                PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, stage);
                PlayerPrefs.SetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, atStake);
                // The try count is restored through the raw PlayerPrefs key, the same key the
                // retry tests write directly.
                PlayerPrefs.SetInt(PlayerStatus.NUMBER_OF_TIMES_ON_LEVEL_KEY, tries);
                PlayerStatus.SetCurrentShells(shells, "test");
                TPSingleton<PlayerStatus>.Instance.wonMatch3Stage = wonStage;
                TPSingleton<PlayerStatus>.Instance.LostAllLives = lostAllLives;
                PlayerStatus.SetInGameBoosterAmount(BoosterInfo.InGameBoosters.POPSICLE, popsicles, "test");
                // Each suggestion booster gets back the lock state recorded at construction,
                // whatever the test did to it.
                for (int i = 0; i < locked.Length; i++)
                {
                    if (locked[i])
                    {
                        PlayerStatus.LockBooster(SuggestionBoosters[i]);
                    }
                    else
                    {
                        PlayerStatus.UnlockBooster(SuggestionBoosters[i]);
                    }
                }
            }
        }

        static bool SceneIs(string name)
        {
            return SceneManager.GetActiveScene().name == name;
        }

        /// <summary>
        /// Match3Controller.instance is read on every access, so after a reload Level gives the new
        /// controller rather than one captured earlier.
        /// </summary>
        static Match3Controller Level => Match3Controller.instance;

        static void EnterLevel()
        {
            SceneManager.LoadScene("Match3");
            // Polls until the scene is active and both singletons are assigned, because the
            // level's objects appear only after the load completes.
            GameWorld.RunUntil(() => SceneIs("Match3") && Match3ScreenFlowController.instance != null && Match3Controller.instance != null);
            // Two more frames pass after the singletons appear before the tutorial popup is looked
            // for.
            Engine.RunFrames(2);
            CloseTutorial();
        }

        static void CloseTutorial()
        {
            // GetShownPopup gives null when no tutorial is showing, and then nothing is done.
            var tutorial = ScreenManager.instance.GetShownPopup("match3Tutorial");
            if (tutorial != null)
            {
                tutorial.Hide();
                // Waits until the popup is really gone, so later Shown checks and input do not
                // reach it.
                GameWorld.RunUntil(() => !Shown("match3Tutorial"));
            }
        }

        static void BackToMap()
        {
            // The map is loaded only when it is not already active, but the two settling frames
            // always run.
            if (!SceneIs("MapScene"))
            {
                SceneManager.LoadScene("MapScene");
                GameWorld.RunUntil(() => SceneIs("MapScene"));
            }
            Engine.RunFrames(2);
        }

        static bool Shown(string id)
        {
            // Gives false while ScreenManager.instance is null instead of throwing.
            return ScreenManager.instance != null && ScreenManager.instance.GetShownPopup(id) != null;
        }

        /// <summary>
        /// The order matters: SavedState.locked and its Dispose loop index this array by position.
        /// </summary>
        static readonly BoosterInfo.PreGameBoosters[] SuggestionBoosters =
        {
            BoosterInfo.PreGameBoosters.MORE_MOVES, BoosterInfo.PreGameBoosters.LINE_AREA, BoosterInfo.PreGameBoosters.RAINBOW
        };

        /// <summary>
        /// True unlocks all three boosters and false locks all three. Tests that need the plain
        /// game-over popup lock them, so the retry flow does not offer a suggestion.
        /// </summary>
        static void UnlockSuggestionBoosters(bool unlocked)
        {
            foreach (var booster in SuggestionBoosters)
            {
                if (unlocked)
                {
                    PlayerStatus.UnlockBooster(booster);
                }
                else
                {
                    PlayerStatus.LockBooster(booster);
                }
            }
        }

        [Fact]
        public void LevelStartRegistersTheLifeAtStakeAndShowsTheStageTutorialOnce()
        {
            using (new SavedState())
            {
                // The stake is cleared first, so the assertion that it is 1 shows that starting
                // the level set it.
                PlayerPrefs.SetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0);
                // The stage is set to the remote config's basic-tutorial stage, so loading the
                // level brings up that tutorial.
                PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, Valroren.RemoteConfig.Match3TutorialRemoteConfig.GetConfig().match3Basic);
                // The scene is loaded directly instead of through EnterLevel, which would close
                // the tutorial before it could be checked.
                SceneManager.LoadScene("Match3");
                GameWorld.RunUntil(() => SceneIs("Match3") && Match3ScreenFlowController.instance != null);
                GameWorld.RunUntil(() => Shown("match3Tutorial"));

                Assert.Equal(1, PlayerPrefs.GetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0));
                // Counts the shown configs with this id; exactly one means the tutorial was not
                // stacked twice.
                Assert.Equal(1, ScreenManager.instance.GetShownConfigs().Count(c => c.screenId == "match3Tutorial"));
                Assert.Equal("Match three", ScreenManager.instance.GetShownPopup<Match3TutorialPopup>("match3Tutorial").titleText.text);
                CloseTutorial();
                Engine.RunFrames(5);
                Assert.False(Shown("match3Tutorial"));
                Assert.True(Level.CanPlay());
            }
        }

        [Fact]
        public void OutOfMovesAcceptChargesTheSlotAndPlayGoesOn()
        {
            using (new SavedState())
            {
                EnterLevel();
                // The large balance makes the offer affordable, so accepting always charges
                // instead of branching elsewhere.
                PlayerStatus.SetCurrentSC(100000, "test");
                int moves = Level.MovesLeft;
                Level.RunOutOfMoves();
                GameWorld.WaitForPopup<TPScreenBase>("gameOverBanner");
                var popup = GameWorld.WaitForPopup<OutOfMovesPopUp>("outOfMoves");
                // The price is read from the popup before accepting. For example, a price of 900
                // leaves 100000 - 900 = 99100 coins.
                int price = popup.price;
                Assert.False(Level.CanPlay());

                popup.acceptButton.onClick.Invoke();
                GameWorld.RunUntil(() => !Shown("outOfMoves"));

                Assert.Equal(100000 - price, PlayerStatus.GetCurrentSC());
                // Accepting adds five moves to the count recorded before the moves ran out.
                Assert.Equal(moves + 5, Level.MovesLeft);
                Assert.True(Level.CanPlay());
            }
        }

        [Fact]
        public void OutOfMovesDeclineRunsTheRetryFlowWithALifeConsumed()
        {
            using (new SavedState())
            {
                // Three lives, so the one consumed by declining leaves 2.
                GameWorld.SetLives(3);
                // Locked suggestion boosters keep the retry flow from offering a suggestion, so it
                // ends at the game-over popup.
                UnlockSuggestionBoosters(false);
                EnterLevel();
                Level.RunOutOfMoves();
                var popup = GameWorld.WaitForPopup<OutOfMovesPopUp>("outOfMoves");
                // Little soft currency triggers the starter bundle, offered unless an offer already runs.
                PlayerStatus.SetCurrentSC(0, "test");
                // Read before declining, because the decline is what may open the bundle offer.
                bool offerDue = !ModularBundle.ModularBundleManager.instance.HasExistentOffer();
                popup.declineButton.onClick.Invoke();
                // While the bundle popup shows, the game-over popup must wait; Escape closes the
                // offer and only then does game-over appear.
                if (offerDue)
                {
                    GameWorld.WaitForPopup<ModularBundle.ModularBundlePopupBase>("modularBundlePopup");
                    Engine.RunFrames(5);
                    Assert.False(Shown("gameOver"));
                    Input.SimulateKeyDown(KeyCode.Escape);
                    GameWorld.RunUntil(() => !Shown("modularBundlePopup"));
                }
                GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                // 3 lives minus the one consumed by the loss gives 2.
                Assert.Equal(2, PlayerStatus.GetCurrentLives());
            }
        }

        [Fact]
        public void RetryFlowSuggestsABoosterOrGoesToTheMapWithoutLives()
        {
            using (new SavedState())
            {
                // The last life at stage 12, past the tutorial stages: the "EndGameScreen" interstitial is asked
                // for with its tutorial criterion met (the clock criteria decide the rest), then the map.
                GameWorld.SetLives(1);
                PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, 12);
                // Marks how many analytics events exist, so only events logged from here on are
                // inspected.
                int mark = FirebaseAnalytics.LoggedEvents.Count;
                EnterLevel();
                Assert.Equal(12, Level.stageConfig.id);
                Level.ShuffleGameOver();
                GameWorld.RunUntil(() => SceneIs("MapScene"), 1500);
                // Keeps the ad-impression events logged for the EndGameScreen location since the
                // mark.
                var asked = FirebaseAnalytics.LoggedEvents.Skip(mark).Where(e => e.Key.StartsWith("tp_ads_impression") &&
                    e.Value.TryGetValue("game_location", out var at) && (string)at == "EndGameScreen").ToList();
                Assert.NotEmpty(asked);
                // None of them may report its criteria as unmet.
                Assert.DoesNotContain(asked, e => e.Value.TryGetValue("game_criteria", out var met) && (string)met == "false");
                // The last life is consumed, 1 becomes 0, and the player is flagged as having lost
                // all lives.
                Assert.Equal(0, PlayerStatus.GetCurrentLives());
                Assert.True(TPSingleton<PlayerStatus>.Instance.LostAllLives);

                // A try that is a multiple of four with the three boosters unlocked: the suggestion.
                GameWorld.SetLives(3);
                UnlockSuggestionBoosters(true);
                EnterLevel();
                // The try count is written after entering the level, so the retry flow reads 4, a
                // multiple of four.
                PlayerPrefs.SetInt(PlayerStatus.NUMBER_OF_TIMES_ON_LEVEL_KEY, 4);
                Level.ShuffleGameOver();
                GameWorld.WaitForPopup<TPScreenBase>("suggestion");
                Assert.False(Shown("gameOver"));
                // The suggestion still costs the life at stake: 3 becomes 2.
                Assert.Equal(2, PlayerStatus.GetCurrentLives());

                // Any other try: the game-over popup.
                EnterLevel();
                // With the boosters still unlocked, a try count of 5 is not a multiple of four, so
                // game-over shows instead of the suggestion.
                PlayerPrefs.SetInt(PlayerStatus.NUMBER_OF_TIMES_ON_LEVEL_KEY, 5);
                Level.ShuffleGameOver();
                GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                Assert.False(Shown("suggestion"));
            }
        }

        [Fact]
        public void EventLevelLostGoesBackToTheEventMapAtTheEventsFirstStage()
        {
            using (new SavedState())
            {
                var events = Valroren.SpecialEvents.SpecialEventsManager.Instance;
                GameWorld.SetLives(3);
                // Entering the event must succeed, because everything after it expects the event
                // context.
                Assert.True(events.EnterParallelProgressionEvent());
                // The event's stage is saved here and written back at the end, before the event is
                // exited.
                int eventStage = PlayerStatus.GetCurrentStageIndex();
                // Stage 2 is chosen so that the return to stage 1 checked later is a visible
                // change.
                ProgressionController.SetCurrentStageIndex(2);
                EnterLevel();
                Level.ShuffleGameOver();
                GameWorld.RunUntil(() => SceneIs("EventMapScene"), 1500);

                var hud = Valroren.HUD.HUDController.instance;
                // Every HUD element the event declares must be instantiated on the event map.
                Assert.All(events.CurrentParallelEventManager.dlc.GetHUDConfigs(), c => Assert.NotNull(hud.GetInstantiatedElement(c.elementId)));
                Assert.False(Shown("gameOver"));
                // The loss still costs the life at stake: 3 becomes 2.
                Assert.Equal(2, PlayerStatus.GetCurrentLives());
                Assert.True(Valroren.GameContextController.instance.IsContextActive(Valroren.GameContext.EVENT_PARALLEL_PROGRESSION));
                Assert.Equal(1, PlayerStatus.GetCurrentStageIndex());
                // The event stage is restored and the event exited inside the using block, so
                // SavedState restores the default values afterwards, outside the event.
                ProgressionController.SetCurrentStageIndex(eventStage);
                events.ExitParallelProgressionEvent();
            }
        }

        [Fact]
        public void GameOverPopupRetryReloadsTheLevelAndRefuseGoesToTheMap()
        {
            using (new SavedState())
            {
                // Four lives cover three losses here: 4, then 3 after the bubble loss, 2 after
                // refusing, and 1 after Escape.
                GameWorld.SetLives(4);
                UnlockSuggestionBoosters(false);
                EnterLevel();
                // The current controller is kept so the wait below can tell when the reload has
                // produced a new one.
                var controller = Level;
                Level.EscapeBubble();
                // The banner is hidden by hand so the game-over popup follows it.
                GameWorld.WaitForPopup<TPScreenBase>("bubbleGameOverBanner").Hide();
                var popup = GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                popup.playButton.onClick.Invoke();
                // Retry reloads the scene; the wait ends only when a controller other than the
                // captured one exists.
                GameWorld.RunUntil(() => SceneIs("Match3") && Level != null && Level != controller, 1500);

                // These steps repeat the tail of EnterLevel, because the button, not EnterLevel,
                // loaded the scene.
                Engine.RunFrames(2);
                CloseTutorial();
                Level.ShuffleGameOver();
                popup = GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                popup.refuseButton.onClick.Invoke();
                GameWorld.RunUntil(() => SceneIs("MapScene"), 1500);
                // Refusing leaves for the map after the second loss, which leaves 2 lives.
                Assert.Equal(2, PlayerStatus.GetCurrentLives());

                EnterLevel();
                Level.ShuffleGameOver();
                GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                // Escape on the game-over popup acts like refusing: back to the map, with one more
                // life gone.
                Input.SimulateKeyDown(KeyCode.Escape);
                GameWorld.RunUntil(() => SceneIs("MapScene"), 1500);
                Assert.Equal(1, PlayerStatus.GetCurrentLives());
            }
        }

        [Fact]
        public void BackKeyPausesWithTheGiveUpPopupAndGivingUpRunsTheRetryFlow()
        {
            using (new SavedState())
            {
                GameWorld.SetLives(4);
                UnlockSuggestionBoosters(false);
                EnterLevel();
                // Escape during play opens the give-up popup and pauses the level.
                Input.SimulateKeyDown(KeyCode.Escape);
                var popup = GameWorld.WaitForPopup<GiveUpPopup>("giveUp");
                Assert.True(Level.IsPaused);
                // Continuing closes the popup, unpauses the level and allows play again.
                popup.continueButton.onClick.Invoke();
                GameWorld.RunUntil(() => !Shown("giveUp"));
                Assert.False(Level.IsPaused);
                Assert.True(Level.CanPlay());

                Input.SimulateKeyDown(KeyCode.Escape);
                popup = GameWorld.WaitForPopup<GiveUpPopup>("giveUp");
                // Giving up is a loss: it runs the retry flow and costs a life, so 4 becomes 3.
                popup.giveUpButton.onClick.Invoke();
                GameWorld.WaitForPopup<GameOverPopup>("gameOver");
                Assert.Equal(3, PlayerStatus.GetCurrentLives());
            }
        }

        // Enters the level, gives the "PostBonus" ad time to load, then completes every goal.
        static PostBonusPopup WinLevel()
        {
            EnterLevel();
            // Waits ten seconds of game time, with a frame bound of 3000, before touching the
            // goals.
            float start = Time.time;
            GameWorld.RunUntil(() => Time.time - start > 10f, 3000);
            // The goals are copied before the loop, so the loop does not walk the live collection
            // while CollectPiece updates it.
            foreach (var goal in GoalsManager.instance.Goals.ToList())
            {
                // Each goal's full amount is collected, which fills every goal before the move.
                Level.CollectPiece(goal.pieceId, goal.amount);
            }
            // One played move must be accepted for the level to notice that all goals are
            // complete.
            Assert.True(Level.PlayMove());
            GameWorld.WaitForPopup<TPScreenBase>("allGoalsCompletedBanner");
            return GameWorld.WaitForPopup<PostBonusPopup>("postBonus");
        }

        [Fact]
        public void WinAdvancesTheStageAndTheDoubleRewardPaysOnlyForACompletedAd()
        {
            using (new SavedState())
            {
                int stage = PlayerStatus.GetCurrentStageIndex();
                int before = PlayerStatus.GetCurrentSC();
                var popup = WinLevel();
                // The coins gained from the win are measured before any doubling.
                int won = PlayerStatus.GetCurrentSC() - before;
                Assert.Equal(stage + 1, PlayerStatus.GetCurrentStageIndex());
                Assert.True(won > 0);
                // The amount paid equals the level's coin counter, so the counter is what gets
                // paid.
                Assert.Equal(Level.CoinsCounter, won);
                Assert.True(popup.DoubleRewardButton.activeSelf);

                // Closed early: no coins, the watch-the-whole-video popup.
                GameWorld.SetRewardedVideosClosedEarly(true);
                // With the video closed early, the watch-whole-video popup appears and the balance
                // keeps only the normal win.
                popup.DoubleRewardButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                GameWorld.WaitForPopup<TPScreenBase>("watchWholeVideo");
                Assert.Equal(before + won, PlayerStatus.GetCurrentSC());
                popup.tapButton.onClick.Invoke();
                GameWorld.RunUntil(() => SceneIs("MapScene"), 1500);

                GameWorld.SetRewardedVideosClosedEarly(false);
                // The stage is put back so the second WinLevel plays the same stage again.
                PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, stage);
                before = PlayerStatus.GetCurrentSC();
                popup = WinLevel();
                won = PlayerStatus.GetCurrentSC() - before;
                popup.DoubleRewardButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                // A completed video pays more than the normal win; after paying, the double-reward
                // button is hidden.
                GameWorld.RunUntil(() => PlayerStatus.GetCurrentSC() > before + won);
                Assert.False(popup.DoubleRewardButton.activeSelf);
                Input.SimulateKeyDown(KeyCode.Escape);
                GameWorld.RunUntil(() => SceneIs("MapScene"), 1500);
            }
        }

        [Fact]
        public void NotEnoughBoosterAcceptBuysThreeOfTheBooster()
        {
            using (new SavedState())
            {
                EnterLevel();
                var booster = BoosterInfo.InGameBoosters.POPSICLE;
                int had = PlayerStatus.GetInGameBoosterAmount(booster);
                // The popup is opened directly on the controller, with no need for the player to
                // actually run out of the booster.
                var popup = Match3ScreenFlowController.instance.ShowNotEnoughInGameBoosterPopup(booster);
                Engine.RunFrames(2);
                popup.acceptButton.onClick.Invoke();
                Engine.RunFrames(2);
                // Accepting adds exactly three of the booster to the count read before.
                Assert.Equal(had + 3, PlayerStatus.GetInGameBoosterAmount(booster));
            }
        }
    }
}
