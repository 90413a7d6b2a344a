/*
 * Checks the game's rules outside the scene flows: wallet balances and their events, booster
 * unlocks, the player name, stage progression with remote overrides, the win commit, lives and
 * their refill clock, remote-config defaults, and the back key. Each test reads the values it will
 * change into locals first and restores them in a finally block. Remote writes keys into
 * FirebaseRemoteConfig.ServerValues, fetches and activates them, then uses reflection to clear the
 * cached reader instances, so the next read parses the new values. RestartLives destroys the
 * LivesManager so the next instance reads the stored lives and clock afresh. Analytics assertions
 * count FirebaseAnalytics.LoggedEvents from a mark taken before the action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using FendaDex;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using I2.Loc;
using Match3;
using UnityEngine;
using Valroren;
using Valroren.RemoteConfig;
using Valroren.ScreenFlow;
using Valroren.SpecialEvents;
using Xunit;

namespace Tests
{
    // The game's rules after start-up: player status in the credits wallet, progression and stages, the win commit,
    // lives and their refill clock, the game's remote-config readers, the back key.
    public class RulesTests
    {
        public RulesTests()
        {
            // xUnit builds a new instance for each fact, so the world is started before every
            // test.
            GameWorld.Start();
        }

        /// <summary>Puts values on the remote-config server and has the game fetch and apply them; null removes a key.</summary>
        static void Remote(params (string key, string json)[] values)
        {
            // A null json removes the key from the server values; any other value sets or replaces
            // it.
            foreach (var (key, json) in values)
            {
                if (json == null)
                {
                    FirebaseRemoteConfig.ServerValues.Remove(key);
                }
                else
                {
                    FirebaseRemoteConfig.ServerValues[key] = json;
                }
            }
            // A zero cache expiration makes the fetch always go to the server values, and Wait
            // blocks until it finishes.
            FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).Wait();
            FirebaseRemoteConfig.ActivateFetched();
            // The mission, more-moves and progression readers parse their key once per run; forget it as a restart would.
            foreach (var reader in new[] { typeof(ProgressionRemoteConfig), typeof(MissionRemoteConfig), typeof(MoreMovesSpecialOfferRemoteConfig) })
            {
                // Clears each reader's private static _instance, so the next access to .instance
                // parses the freshly activated key.
                reader.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            // ProgressionConfig keeps its own parsed copy of the progression override, so that
            // copy is cleared as well.
            typeof(ProgressionConfig).GetField("_internalProgressionRemoteConfig", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(ProgressionController.Instance.progressionConfig, null);
        }

        /// <summary>A new LivesManager over the stored lives and clock, as at the next start of the game.</summary>
        static LivesManager RestartLives()
        {
            // DestroyImmediate removes the manager at once, and reading LivesManager.instance then
            // gives the new manager that is returned.
            UnityEngine.Object.DestroyImmediate(LivesManager.instance.gameObject);
            return LivesManager.instance;
        }

        [Fact]
        public void PlayerStatusKeepsBalancesInTheWalletAndRaisesTheirEvents()
        {
            var wallet = TalriDor.Credits;
            int sc = PlayerStatus.GetCurrentSC(), shells = PlayerStatus.GetCurrentShells(), lives = PlayerStatus.GetCurrentLives();
            int moreMoves = PlayerStatus.GetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.MORE_MOVES);
            int popsicle = PlayerStatus.GetInGameBoosterAmount(BoosterInfo.InGameBoosters.POPSICLE);
            var mute = PlayerStatus.GetMuteStatus();
            bool notifications = PlayerStatus.GetLocalNotificationSettings();
            var raised = new List<string>();
            // Each handler records its event by name, so the assertion below checks both the count
            // and the order of the events.
            Action onSC = () => raised.Add("sc"), onShells = () => raised.Add("shells");
            Action onPre = () => raised.Add("pre"), onIn = () => raised.Add("in");
            Action<int> onLives = n => raised.Add("lives " + n);
            PlayerStatus.SCChanged += onSC;
            PlayerStatus.currentShellsChanged += onShells;
            PlayerStatus.currentLivesChanged += onLives;
            PlayerStatus.preGameBoosterChanged += onPre;
            PlayerStatus.inGameBoosterChanged += onIn;
            try
            {
                // IncrementSC returns the new balance, which is also written to the wallet and to
                // the current_sc user property.
                Assert.Equal(sc + 25, PlayerStatus.IncrementSC(25, "test"));
                Assert.Equal(sc + 25, wallet.GetCreditValue(PlayerStatus.PLAYER_SC_KEY));
                Assert.Equal((sc + 25).ToString(), FirebaseAnalytics.UserProperties["current_sc"]);
                // A decrement larger than the balance floors at zero. For example, a balance of 65
                // decremented by 140 gives 0.
                PlayerStatus.DecrementSC(sc + 100, "test");
                Assert.Equal(0, PlayerStatus.GetCurrentSC());
                PlayerStatus.SetCurrentShells(shells + 2, "test");
                Assert.Equal(shells + 2, wallet.GetCreditValue(PlayerStatus.PLAYER_SHELLS_KEY));
                PlayerStatus.SetCurrentLives(2, "test");
                Assert.Equal(2, wallet.GetCreditValue(PlayerStatus.PLAYER_LIVES_KEY));
                PlayerStatus.UpdatePreGameBooster(BoosterInfo.PreGameBoosters.MORE_MOVES, 2, "test");
                // A removal that exceeds the amount is not applied. For example, 1 plus 2 gives 3,
                // and removing 4 still leaves 3.
                PlayerStatus.UpdatePreGameBooster(BoosterInfo.PreGameBoosters.MORE_MOVES, -(moreMoves + 3), "test");
                Assert.Equal(moreMoves + 2, wallet.GetCreditValue("preGameBooster_MORE_MOVES"));
                PlayerStatus.UpdateInGameBooster(BoosterInfo.InGameBoosters.POPSICLE, 1, "test");
                Assert.Equal(popsicle + 1, wallet.GetCreditValue("inGameBooster_POPSICLE"));
                // The refused booster removal raises no event, so "pre" appears once; the lives
                // event carries the new count, 2.
                Assert.Equal(new[] { "sc", "sc", "shells", "lives 2", "pre", "in" }, raised);

                // The mute settings are flags, so both muted channels are stored and read back
                // together.
                PlayerStatus.SetMuteStatus(MuteSettings.MuteSFX | MuteSettings.MuteBGM);
                Assert.Equal(MuteSettings.MuteSFX | MuteSettings.MuteBGM, PlayerStatus.GetMuteStatus());
                PlayerStatus.SetLocalNotificationSettings(!notifications);
                Assert.Equal(!notifications, PlayerStatus.GetLocalNotificationSettings());
            }
            finally
            {
                // The handlers are removed first, so the restores below are not recorded and no
                // handler from this test stays on the static events.
                PlayerStatus.SCChanged -= onSC;
                PlayerStatus.currentShellsChanged -= onShells;
                PlayerStatus.currentLivesChanged -= onLives;
                PlayerStatus.preGameBoosterChanged -= onPre;
                PlayerStatus.inGameBoosterChanged -= onIn;
                PlayerStatus.SetCurrentSC(sc, "test");
                PlayerStatus.SetCurrentShells(shells, "test");
                PlayerStatus.SetCurrentLives(lives, "test");
                PlayerStatus.SetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.MORE_MOVES, moreMoves, "test");
                PlayerStatus.SetInGameBoosterAmount(BoosterInfo.InGameBoosters.POPSICLE, popsicle, "test");
                PlayerStatus.SetMuteStatus(mute);
                PlayerStatus.SetLocalNotificationSettings(notifications);
            }
        }

        [Fact]
        public void BoostersUnlockOnceWhenTheStageReachesTheirRemoteStageWithThreeFree()
        {
            int stage = PlayerStatus.GetCurrentStageIndex();
            var pre = BoosterInfo.PreGameBoosters.LINE_AREA;
            var inGame = BoosterInfo.InGameBoosters.RAINBOW;
            bool preLocked = PlayerStatus.IsBoosterLocked(pre), inLocked = PlayerStatus.IsBoosterLocked(inGame);
            int preAmount = PlayerStatus.GetPreGameBoosterAmount(pre), inAmount = PlayerStatus.GetInGameBoosterAmount(inGame);
            // The shipped unlock stages: the line-area pre-game booster at 12, the in-game rainbow at 14.
            var unlocks = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
            Assert.Equal(new[] { 12, 14 }, new[] { unlocks.unlockPreGameLineArea, unlocks.unlockInGameRainbow });
            try
            {
                // Stage 11 is one below the line-area unlock stage 12, so UnlockBoosters leaves
                // that booster locked.
                ProgressionController.SetCurrentStageIndex(11);
                PlayerStatus.LockBooster(pre);
                PlayerStatus.LockBooster(inGame);
                PlayerStatus.UnlockBoosters();
                Assert.True(PlayerStatus.IsBoosterLocked(pre));

                // Advancing to stage 12 unlocks line-area and grants three free; rainbow waits for
                // stage 14.
                ProgressionController.UpdateCurrentStageIndex(1);
                PlayerStatus.UnlockBoosters();
                Assert.False(PlayerStatus.IsBoosterLocked(pre));
                Assert.Equal(preAmount + 3, PlayerStatus.GetPreGameBoosterAmount(pre));
                Assert.True(PlayerStatus.IsBoosterLocked(inGame));
                // Advancing one stage here does not mark the Match3 content as finished.
                Assert.False(PlayerStatus.GetPlayerFinishedMatch3());
            }
            finally
            {
                ProgressionController.SetCurrentStageIndex(stage);
                if (preLocked) PlayerStatus.LockBooster(pre); else PlayerStatus.UnlockBooster(pre);
                if (inLocked) PlayerStatus.LockBooster(inGame); else PlayerStatus.UnlockBooster(inGame);
                PlayerStatus.SetPreGameBoosterAmount(pre, preAmount, "test");
                PlayerStatus.SetInGameBoosterAmount(inGame, inAmount, "test");
            }
        }

        /// <summary>Types the name in the map's name popup, presses a pronoun button and confirms.</summary>
        static void EnterName(string pronounButton, string name)
        {
            var popup = MapScreenFlowController.instance.ShowEnterYourNamePopUp();
            popup.nameInputField.text = name;
            // Presses the pronoun button found by name on the popup before confirming.
            GameWorld.Press(popup, pronounButton);
            popup.confirmButton.onClick.Invoke();
            // Waits until the name popup has closed, so later reads see the committed name.
            GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup(MapScreenFlowController.ENTER_YOUR_NAME_POPUP_ID) == null);
        }

        [Fact]
        public void PlayerNameIsStoredWithTheEnglishPronounForAnalyticsAndShownInTheLanguagesWordOrder()
        {
            string language = LocalizationManager.CurrentLanguage;
            // The raw stored pronoun key and name are saved, because EnterName overwrites both.
            string storedKey = PlayerPrefs.GetString("playerPronounLocaleKey", ""), storedName = PlayerPrefs.GetString("playerName", "");
            try
            {
                // The shipped terms: Korean puts the name first.
                LocalizationManager.CurrentLanguage = "Korean";
                EnterName("PronounButton1", "Mina");

                var setup = FirebaseAnalytics.LoggedEvents.Last(e => e.Key == "user_setup").Value;
                // Analytics get the English title even while the game runs in Korean.
                Assert.Equal(new object[] { "Mr.", "Mina" }, new[] { setup["title"], setup["name"] });
                Assert.Equal("Korean", LocalizationManager.CurrentLanguage);
                // In Korean the name comes first and the honorific follows it.
                Assert.Equal("Mina씨", PlayerStatus.GetPlayerName());
                LocalizationManager.CurrentLanguage = "French";
                // Switching the language changes the shown name without entering it again, so the
                // title is put together each time the name is read.
                Assert.Equal("M. Mina", PlayerStatus.GetPlayerName());

                // The third pronoun button gives the bare name with no title.
                EnterName("PronounButton3", "Mina");
                Assert.Equal("Mina", PlayerStatus.GetPlayerName());
            }
            finally
            {
                LocalizationManager.CurrentLanguage = language;
                PlayerPrefs.SetString("playerPronounLocaleKey", storedKey);
                PlayerPrefs.SetString("playerName", storedName);
            }
        }

        [Fact]
        public void ProgressionGivesTheStageOfTheActiveContextWithRemoteOverridesAndAdvancesAfterAWin()
        {
            var progression = ProgressionController.Instance;
            // Stage indexes start at 1, so index 2 is shipped[1] and the next stage is shipped[2].
            int stored = PlayerStatus.GetCurrentStageIndex(), index = 2;
            ProgressionController.SetCurrentStageIndex(index);
            var shipped = progression.progressionConfig.stages;
            Assert.Equal(28, progression.GetTotalNumberOfStages());
            Assert.Same(shipped[index - 1], ProgressionController.GetCurrentStage(out int current));
            Assert.Equal(index, current);
            var changes = new List<int>();
            Action<int> onChange = changes.Add;
            PlayerStatus.currentStageChanged += onChange;
            var next = shipped[index];
            int moves = next.numberOfMoves, goal = next.collectGoals[0].amount;
            string id = next.GetGameLevelConfigId();
            // Overrides stage 3 with seven more moves and one more piece for its first goal,
            // keeping its config id. For example, 20 moves become 27.
            Remote(("ProgressionRemoteConfig", "{\"progression\": {\"" + (index + 1) + "\": {\"gameLevelConfigId\": \"" + id +
                "\", \"stageConfig\": {\"numberOfMoves\": " + (moves + 7) + ", \"collectGoals\": [{\"pieceId\": " +
                next.collectGoals[0].pieceId + ", \"amount\": " + (goal + 1) + "}]}}}}"));
            try
            {
                ProgressionController.UpdateCurrentStageIndex(1);
                Assert.Equal(index + 1, PlayerStatus.GetCurrentStageIndex());
                // Advancing raises currentStageChanged once, with the new index 3.
                Assert.Equal(new[] { index + 1 }, changes);

                var played = ProgressionController.GetCurrentStage(out current);
                // The override produces a new stage object, and the shipped stage keeps its own
                // moves and goal.
                Assert.NotSame(next, played);
                Assert.Equal(new[] { moves + 7, goal + 1 }, new[] { played.numberOfMoves, played.collectGoals[0].amount });
                Assert.Equal(new[] { moves, goal }, new[] { next.numberOfMoves, next.collectGoals[0].amount });
                Assert.NotEqual(id, played.GetGameLevelConfigId());

                // In the event context the current stage index is the event's own, while the
                // default context still reports 3.
                GameContextController.instance.SetProgressionContext(GameContext.EVENT_PARALLEL_PROGRESSION);
                Assert.Equal(ParallelProgressionPersistence.GetCurrentStage(), PlayerStatus.GetCurrentStageIndex());
                Assert.Equal(index + 1, PlayerStatus.GetDefaultContextStageIndex());
            }
            finally
            {
                // The default context is restored before the override is removed, so the later
                // reads use the default progression.
                GameContextController.instance.SetProgressionContext(GameContext.DEFAULT);
                PlayerStatus.currentStageChanged -= onChange;
                Remote(("ProgressionRemoteConfig", null));
                ProgressionController.SetCurrentStageIndex(stored);
            }
        }

        [Fact]
        public void ProgressionOverridesThatDoNotFitTheirStageAreReportedAndTheShippedStagePlayed()
        {
            var shipped = ProgressionController.Instance.progressionConfig.stages;
            string first = shipped[0].GetGameLevelConfigId();
            int pieceId = shipped[1].collectGoals[0].pieceId;
            // Stage 1 names an unknown config id, stage 2 asks for a piece id that is not one of
            // its objectives, and stage 3 names stage 1's id.
            Remote(("ProgressionRemoteConfig", "{\"progression\": {\"1\": {\"gameLevelConfigId\": \"00000000\"}, \"2\": {\"gameLevelConfigId\": \"" +
                shipped[1].GetGameLevelConfigId() + "\", \"stageConfig\": {\"numberOfMoves\": 3, \"collectGoals\": [{\"pieceId\": " + (pieceId + 100) +
                ", \"amount\": 5}]}}, \"3\": {\"gameLevelConfigId\": \"" + first + "\"}}}"));
            int logged = FirebaseAnalytics.LoggedEvents.Count;
            try
            {
                // Each override that does not fit its stage falls back to the very same shipped
                // object.
                Assert.Same(shipped[0], ProgressionController.GetCurrentStageAt(0));
                Assert.Same(shipped[1], ProgressionController.GetCurrentStageAt(1));
                var issues = FirebaseAnalytics.LoggedEvents.Skip(logged).Where(e => e.Key == "remote_config_issue").Select(e => (string)e.Value["issue"]).ToList();
                // Each rejected override logs one remote_config_issue event, in stage order.
                Assert.Equal(2, issues.Count);
                Assert.Contains("00000000", issues[0]);
                Assert.Contains("not an objective", issues[1]);

                // An override may put another shipped stage at a position.
                var moved = ProgressionController.GetCurrentStageAt(2);
                Assert.Equal(first, moved.GetGameLevelConfigId());
                // The moved stage keeps stage 1's configuration, moves included.
                Assert.Equal(shipped[0].numberOfMoves, moved.numberOfMoves);
            }
            finally
            {
                Remote(("ProgressionRemoteConfig", null));
            }
        }

        static void LoadScene(string name)
        {
            // Loads with no minimum time and waits until the returned loading-screen reference
            // reads null, then checks which scene is active.
            var screen = TPLoadingScreenManager.LoadScene(name, 0f);
            GameWorld.RunUntil(() => screen == null);
            Assert.Equal(name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        /// <summary>Plays the current stage in the Match3 scene and wins it; returns whether a life was at stake while playing.</summary>
        static bool PlayAndWin()
        {
            LoadScene("Match3");
            // Read after the scene load, because starting the level is what registers the life at
            // stake.
            bool atStake = PlayerPrefs.GetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0) == 1;
            Match3Controller.instance.Win();
            return atStake;
        }

        [Fact]
        public void WinningALevelMarksItWonFreesTheLifeAndAdvancesWithAShellOutsideTheEvent()
        {
            int stage = PlayerStatus.GetCurrentStageIndex(), shells = PlayerStatus.GetCurrentShells(), sc = PlayerStatus.GetCurrentSC();
            int tries = PlayerStatus.GetNumberOfTimesOnActualLevel();
            bool won = PlayerStatus.instance.wonMatch3Stage;
            var events = SpecialEventsManager.Instance;
            int eventStage = ParallelProgressionPersistence.GetCurrentStage();
            int eventFurthest = ParallelProgressionPersistence.GetCurrentParallelProgressionData()?.FurthestStage ?? 0;
            try
            {
                ProgressionController.SetCurrentStageIndex(1);
                PlayerStatus.instance.wonMatch3Stage = false;
                // The try count is raised first, so the win's reset to 0 is visible.
                PlayerStatus.IncrementNumberOfTimesOnActualLevel();
                Assert.True(PlayAndWin());
                Assert.True(PlayerStatus.instance.wonMatch3Stage);
                Assert.Equal(0, PlayerPrefs.GetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0));
                Assert.Equal(0, PlayerStatus.GetNumberOfTimesOnActualLevel());
                // The default-context win advances stage 1 to 2 and pays one shell.
                Assert.Equal(new[] { 2, shells + 1 }, new[] { PlayerStatus.GetCurrentStageIndex(), PlayerStatus.GetCurrentShells() });

                // In the event the event's stage advances, and no shell is given.
                Assert.True(events.EnterParallelProgressionEvent());
                // The event's stage is set to 1, so its advance to 2 can be checked.
                ParallelProgressionPersistence.UpdateCurrentStage(1);
                PlayerStatus.instance.wonMatch3Stage = false;
                Assert.True(PlayAndWin());
                Assert.True(PlayerStatus.instance.wonMatch3Stage);
                Assert.Equal(0, PlayerPrefs.GetInt(PlayerStatus.PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0));
                Assert.Equal(2, ParallelProgressionPersistence.GetCurrentStage());
                // The event win leaves the default stage at 2 and the shells at their value after
                // the first win.
                Assert.Equal(new[] { 2, shells + 1 }, new[] { PlayerStatus.GetDefaultContextStageIndex(), PlayerStatus.GetCurrentShells() });
            }
            finally
            {
                // The event is exited only if it is still active, restoring its stage and furthest
                // stage first.
                if (GameContextController.instance.IsContextActive(GameContext.EVENT_PARALLEL_PROGRESSION))
                {
                    ParallelProgressionPersistence.UpdateCurrentStage(eventStage);
                    ParallelProgressionPersistence.SetFurthestStage(eventFurthest);
                    events.ExitParallelProgressionEvent();
                }
                LoadScene("MapScene");
                ProgressionController.SetCurrentStageIndex(stage);
                PlayerStatus.instance.wonMatch3Stage = won;
                PlayerPrefs.SetInt(PlayerStatus.NUMBER_OF_TIMES_ON_LEVEL_KEY, tries);
                PlayerStatus.SetCurrentShells(shells, "test");
                PlayerStatus.SetCurrentSC(sc, "test");
            }
        }

        [Fact]
        public void WinningTheLastStageEndsTheMatch3ContentAndTheMapShowsTheEndPopup()
        {
            int stage = PlayerStatus.GetCurrentStageIndex();
            int total = ProgressionController.Instance.GetTotalNumberOfStages();
            try
            {
                // From total-1, one advance reaches the last stage without finishing. For example,
                // with 28 stages: 27 becomes 28.
                ProgressionController.SetCurrentStageIndex(total - 1);
                ProgressionController.UpdateCurrentStageIndex(1);
                Assert.False(PlayerStatus.GetPlayerFinishedMatch3());

                // A second advance goes past the last stage, for example to 29, where there is no
                // stage and the content counts as finished.
                ProgressionController.UpdateCurrentStageIndex(1);
                Assert.Equal(total + 1, PlayerStatus.GetCurrentStageIndex());
                Assert.Null(ProgressionController.GetCurrentStage(out _));
                Assert.True(PlayerStatus.GetPlayerFinishedMatch3());
                // Asking for the pre-game popup now shows the end popup instead.
                MapScreenFlowController.instance.ShowPreGame();
                Assert.NotNull(ScreenManager.instance.GetShownPopup("endOfMVPPopup"));
                Assert.Null(ScreenManager.instance.GetShownPopup("preGamePopup"));
            }
            finally
            {
                ScreenManager.instance.GetShownPopup("endOfMVPPopup")?.Hide(0f, true);
                ProgressionController.SetCurrentStageIndex(stage);
                PlayerStatus.SetPlayerFinishedMatch3(false);
            }
        }

        [Fact]
        public void LivesAtStakeAreLostOnALossAndRefillByTheClockAcrossARestart()
        {
            var lives = LivesManager.instance;
            int start = PlayerStatus.GetCurrentLives();
            float period = lives.LifeRefillTime;
            // The refill period is 1800 seconds, the shipped 30 minutes.
            Assert.Equal(1800f, period);
            try
            {
                // Full lives leave the refill timer at -1.
                lives.IncreaseLives(PlayerStatus.MAX_LIVES, "test");
                Assert.Equal(-1d, lives.LivesTimer());
                PlayerStatus.RegisterLifeToBeConsumed();
                // A win frees the registered life, so the following loss has nothing at stake and
                // the lives stay at 5.
                PlayerStatus.LiberateLifeByGameWin();
                PlayerStatus.ConsumeLifeByGameLose();
                Assert.Equal(5, PlayerStatus.GetCurrentLives());

                PlayerStatus.RegisterLifeToBeConsumed();
                PlayerStatus.ConsumeLifeByGameLose();
                // A loss consumes only a registered life: the second loss costs nothing, and the
                // refill timer starts near a full period.
                PlayerStatus.ConsumeLifeByGameLose();
                Assert.Equal(new[] { 4, 4 }, new[] { lives.CurrentLives, PlayerStatus.GetCurrentLives() });
                Assert.InRange(lives.LivesTimer(), period - 5, period);
                PlayerStatus.RegisterLifeToBeConsumed();
                PlayerStatus.ConsumeLifeByGameLose();
                // At 3 lives, the notification for 5 lives fires about two periods out; there is
                // none for 3, since that count is already reached.
                Assert.InRange(lives.GetLivesNotification(5).fireSeconds, 2 * period - 5, 2 * period);
                Assert.Null(lives.GetLivesNotification(3));

                // Away for two and a half refill periods with a level left unfinished: that life is lost, two come back,
                // and the half period already waited counts towards the next one.
                PlayerStatus.RegisterLifeToBeConsumed();
                var now = DateTime.UtcNow;
                TalriDor.Clocks.SetClock(LivesManager.LIVES_CLOCK_KEY, now.AddSeconds(-2.5 * period), now.AddSeconds(-1.5 * period));
                lives = RestartLives();
                // The unfinished level's life is lost, giving 2, then two periods refill 2, giving
                // 4; the half period left over leaves the timer near period/2.
                Assert.Equal(new[] { 4, 4 }, new[] { lives.CurrentLives, PlayerStatus.GetCurrentLives() });
                Assert.InRange(lives.LivesTimer(), period / 2 - 5, period / 2);

                now = DateTime.UtcNow;
                // Ten periods away refills past the cap, so the manager settles at 5 with no timer
                // and removes the stored clock.
                TalriDor.Clocks.SetClock(LivesManager.LIVES_CLOCK_KEY, now.AddSeconds(-10 * period), now.AddSeconds(-9 * period));
                lives = RestartLives();
                Assert.Equal(5, lives.CurrentLives);
                Assert.Equal(-1d, lives.LivesTimer());
                Assert.Null(TalriDor.Clocks.GetClock(LivesManager.LIVES_CLOCK_KEY));
            }
            finally
            {
                // Any stake is freed, the lives are filled to the maximum, then reduced by the
                // difference. For example, a start of 3 gives 5 + (3 - 5) = 3.
                PlayerStatus.LiberateLifeByGameWin();
                LivesManager.instance.IncreaseLives(PlayerStatus.MAX_LIVES, "test");
                LivesManager.instance.IncreaseLives(start - PlayerStatus.MAX_LIVES, "test");
            }
        }

        [Fact]
        public void LivesComeBackOnTheRunningClockOnePerRefillPeriod()
        {
            int start = PlayerStatus.GetCurrentLives();
            // A refill period of two seconds (the remote value is in minutes).
            Remote(("LivesRemoteConfigNew", "{\"refillPrice\": 90, \"lifeRefillTime\": 0.0333334}"));
            try
            {
                PlayerStatus.SetCurrentLives(3, "test");
                var now = DateTime.UtcNow;
                // A clock started 3 seconds ago gives one refill on restart, 3 becoming 4, with
                // about a second left.
                TalriDor.Clocks.SetClock(LivesManager.LIVES_CLOCK_KEY, now.AddSeconds(-3), now.AddSeconds(-1));
                var lives = RestartLives();
                Assert.Equal(4, lives.CurrentLives);

                var clock = Stopwatch.StartNew();
                // Real time must pass, so the loop sleeps and steps frames until the fifth life
                // arrives or 5 seconds run out.
                while (lives.CurrentLives < 5 && clock.Elapsed.TotalSeconds < 5)
                {
                    Thread.Sleep(10);
                    Engine.Frame();
                }
                Assert.Equal(5, lives.CurrentLives);
                // The fifth life arrives after roughly the one second that was left on the clock.
                Assert.InRange(clock.Elapsed.TotalSeconds, 0.8, 1.6);
                Assert.Equal(-1d, lives.LivesTimer());
            }
            finally
            {
                Remote(("LivesRemoteConfigNew", null));
                // A restart picks up the restored refill time before the lives are moved back to
                // the starting count.
                RestartLives().IncreaseLives(start - PlayerStatus.MAX_LIVES, "test");
            }
        }

        [Fact]
        public void RemoteConfigReadersGiveTheShippedDefaultOrTheRemoteValue()
        {
            // With no remote keys, each reader returns its shipped default.
            Assert.Equal(new[] { 90f, 30f }, new[] { ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().refillPrice, ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().lifeRefillTime });
            Assert.Equal(28, ValrorenEconomyRemoteConfig.GetMatch3RemoteConfig().lastStageOfMatch3);
            Assert.Empty(ProgressionRemoteConfig.instance.progression);
            Assert.Empty(MissionRemoteConfig.instance.missionValues);
            Assert.Equal(new[] { 3d, 50d }, new[] { MoreMovesSpecialOfferRemoteConfig.instance.numberOfTries, MoreMovesSpecialOfferRemoteConfig.instance.discountPercentage });
            var tutorial = Match3TutorialRemoteConfig.GetConfig();
            Assert.Equal(new[] { 1, 10, 34 }, new[] { tutorial.match3Basic, tutorial.popsicleLine, tutorial.rope });

            // An unparsable LivesRemoteConfigNew falls back to the LivesRemoteConfig key.
            Remote(("LivesRemoteConfigNew", "not json"), ("LivesRemoteConfig", "{\"refillPrice\": 70, \"lifeRefillTime\": 20}"),
                ("Match3RemoteConfigNew", "{\"lastStageOfMatch3\": 40}"),
                ("ProgressionRemoteConfig", "{\"progression\": {\"3\": {\"gameLevelConfigId\": \"abcd1234\"}}}"),
                ("MissionRemoteConfig", "{\"missionValues\": {\"collect\": [2, 4]}}"),
                ("MoreMovesSpecialOfferRemoteConfig", "{\"numberOfTries\": 2, \"discountPercentage\": 25}"),
                ("Match3TutorialRemoteConfig", "{\"match3Basic\": 2, \"rope\": 40}"));
            try
            {
                Assert.Equal(new[] { 70f, 20f }, new[] { ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().refillPrice, ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().lifeRefillTime });
                Assert.Equal(40, ValrorenEconomyRemoteConfig.GetMatch3RemoteConfig().lastStageOfMatch3);
                Assert.Equal("abcd1234", ProgressionRemoteConfig.instance.progression["3"].gameLevelConfigId);
                Assert.Equal(new[] { 2, 4 }, MissionRemoteConfig.instance.missionValues["collect"]);
                Assert.Equal(new[] { 2d, 25d }, new[] { MoreMovesSpecialOfferRemoteConfig.instance.numberOfTries, MoreMovesSpecialOfferRemoteConfig.instance.discountPercentage });
                tutorial = Match3TutorialRemoteConfig.GetConfig();
                // The tutorial JSON replaces the whole config, so the missing popsicleLine reads 0
                // rather than the shipped 10.
                Assert.Equal(new[] { 2, 0, 40 }, new[] { tutorial.match3Basic, tutorial.popsicleLine, tutorial.rope });
            }
            finally
            {
                // Every key set above is removed, so later tests see the shipped defaults.
                Remote(("LivesRemoteConfigNew", null), ("LivesRemoteConfig", null), ("Match3RemoteConfigNew", null), ("ProgressionRemoteConfig", null),
                    ("MissionRemoteConfig", null), ("MoreMovesSpecialOfferRemoteConfig", null), ("Match3TutorialRemoteConfig", null));
            }
        }

        [Fact]
        public void BackKeyRunsTheLastHandlerFirstThenTheDefaultAndNothingWhileASceneLoads()
        {
            var ran = new List<string>();
            // Handlers run last-registered first, and each press runs and removes one handler.
            TPBackKeyManager.RegisterBackKeyEvent(() => ran.Add("first"));
            TPBackKeyManager.RegisterBackKeyEvent(() => ran.Add("second"));
            for (int i = 0; i < 2; i++)
            {
                Input.SimulateKeyDown(KeyCode.Escape);
                Engine.Frame();
            }
            Assert.Equal(new[] { "second", "first" }, ran);

            // With no handler left, the default back action opens the quit popup, and a second
            // press closes it.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Frame();
            Assert.NotNull(ScreenManager.instance.GetShownPopup("quitGamePopup"));
            Input.SimulateKeyDown(KeyCode.Escape);
            GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup("quitGamePopup") == null);

            // While the loading screen covers the map for its minimum time, the back key does nothing.
            var screen = TPLoadingScreenManager.LoadScene("MapScene", 0.5f);
            TPBackKeyManager.RegisterBackKeyEvent(() => ran.Add("during load"));
            Engine.Frame();
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Frame();
            // Removes the handler registered during the load, which has not run.
            TPBackKeyManager.DeRegisterBackKeyEvent();
            GameWorld.RunUntil(() => screen == null);
            // Only the two earlier entries exist, and no quit popup opened during the load.
            Assert.Equal(2, ran.Count);
            Assert.Null(ScreenManager.instance.GetShownPopup("quitGamePopup"));

            // After the load, the default back action works again.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Frame();
            Assert.NotNull(ScreenManager.instance.GetShownPopup("quitGamePopup"));
            Input.SimulateKeyDown(KeyCode.Escape);
            GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup("quitGamePopup") == null);
        }
    }
}
