/*
 * Tests that drive the running game from the map scene. They act through managers, HUD buttons and
 * popups, then advance frames with GameWorld.RunUntil or Engine.RunFrames until the flow has
 * settled. Assertions read player and event persistence, the active progression context, HUD
 * elements and recorded analytics events. Player status, PlayerPrefs and the singletons carry over
 * between tests, so most tests note the values they change first and write them back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex;
using Match3;
using ModularBundle;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valroren;
using Valroren.HUD;
using Valroren.ScreenFlow;
using Valroren.SpecialEvents;
using Xunit;

namespace Tests
{
    // The parallel progression special event and the modular bundle offers, from the map scene.
    public class SpecialEventTests
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so GameWorld.Start runs before every test.
        /// </summary>
        public SpecialEventTests()
        {
            GameWorld.Start();
        }

        /// <summary>
        /// Covers the event lifecycle. The event is entered and exited, then ended by moving its
        /// time window into the past. The window is then restored, and CheckEvents must start the
        /// event again.
        /// </summary>
        [Fact]
        public void EventStartsAtMapLoadEntersExitsAndEndsWhenItsTimeIsOver()
        {
            SpecialEventsManager events = SpecialEventsManager.Instance;
            var evt = events.GetActiveEvent<ParallelProgressionEvent>();
            Assert.NotNull(evt);
            // By the time the map has loaded, the event is already marked as started under its id.
            Assert.True(ParallelProgressionPersistence.GetEventStarted(evt.id));
            // The id is kept so the persisted data can still be looked up after the event has
            // ended.
            string id = evt.id;

            Assert.True(events.EnterParallelProgressionEvent());
            Assert.True(GameContextController.instance.IsContextActive(GameContext.EVENT_PARALLEL_PROGRESSION));
            // While inside the event, each HUD config of its DLC must have an instantiated HUD
            // element.
            Assert.All(events.CurrentParallelEventManager.dlc.GetHUDConfigs(), c => Assert.NotNull(HUDController.instance.GetInstantiatedElement(c.elementId)));
            events.ExitParallelProgressionEvent();
            Assert.Equal(GameContext.DEFAULT, GameContextController.instance.progressionContext);

            events.EnterParallelProgressionEvent();
            // The original window is saved here so it can be put back after the forced ending.
            DateTime start = evt.GetStartTime(), end = evt.GetEndTime();
            // A window from two hours ago to one hour ago lies wholly in the past, so the running
            // event has to notice that it is over.
            evt.SetTimeWindow(DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1));
            GameWorld.RunUntil(() => !events.IsParallelProgressionEventRunning(), 120);
            // Ending the event also drops the progression context back to DEFAULT, without an
            // explicit exit.
            Assert.Equal(GameContext.DEFAULT, GameContextController.instance.progressionContext);
            Assert.True(ParallelProgressionPersistence.GetEventData(id).IsEventOver);

            // back to a running event, as at start-up
            int started = GameWorld.Events("event_started").Count;
            // With the real window back, CheckEvents restarts the event and logs exactly one new
            // event_started.
            evt.SetTimeWindow(start, end);
            events.CheckEvents();
            Assert.True(events.IsParallelProgressionEventRunning());
            Assert.Equal(started + 1, GameWorld.Events("event_started").Count);
        }

        [Fact]
        public void MapAccessButtonEntersTheEventMapAndItsExitButtonGoesBackToTheMap()
        {
            var log = new List<string>();
            // Collects every logged line whatever its LogType, so the assertion below can search
            // the whole scene round trip.
            Action<LogType, string> record = (type, line) => log.Add(line);
            Engine.LogWritten += record;

            // The access button is found by the name of its instantiated clone in the map HUD.
            GameObject.Find("EventAccessHUDButton(Clone)").GetComponent<Button>().onClick.Invoke();
            GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "EventMapScene");
            Assert.True(GameContextController.instance.IsContextActive(GameContext.EVENT_PARALLEL_PROGRESSION));

            HUDController.instance.GetInstantiatedElement("EventExitButton").GetComponent<Button>().onClick.Invoke();
            GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene");
            // Two more frames catch anything the new map logs just after loading, before the
            // handler is removed.
            Engine.RunFrames(2);
            // Unsubscribing keeps this handler from collecting lines during later tests.
            Engine.LogWritten -= record;
            Assert.Equal(GameContext.DEFAULT, GameContextController.instance.progressionContext);
            // The map HUD cancelled its rewarded request when it went, so the new map's request is the only one.
            Assert.DoesNotContain(log, line => line.Contains("already has a request"));
        }

        [Fact]
        public void PassingTheLastEventStageWinsOnceAndClaimsTheRewards()
        {
            SpecialEventsManager events = SpecialEventsManager.Instance;
            Assert.True(events.EnterParallelProgressionEvent());
            int sc = PlayerStatus.GetCurrentSC(), lives = LivesManager.instance.CurrentLives;
            int rainbows = PlayerStatus.GetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW);
            // Passing 1 - lives sets lives to exactly 1. For example, 5 lives gives
            // IncreaseLives(-4). This puts the reward's effect at a known value.
            LivesManager.instance.IncreaseLives(1 - lives, "test");
            ProgressionController.SetCurrentStageIndex(1);
            // Counted before any stage moves, so the reward event can be checked as a single
            // addition.
            int rewardEvents = GameWorld.Events("event_reward_collected").Count;
            int stages = ProgressionController.Instance.GetTotalNumberOfStages();

            for (int i = 0; i < stages; i++)
            {
                ProgressionController.UpdateCurrentStageIndex(1);
            }
            // This extra advance goes past the last stage. The assertions below show it gives no
            // second win and no second reward event.
            ProgressionController.UpdateCurrentStageIndex(1);

            Assert.True(ParallelProgressionPersistence.GetPlayerWon());
            Assert.Equal(stages, PlayerStatus.GetCurrentStageIndex());
            // The win pays 500 SC, brings lives from 1 to 3, adds one rainbow booster and logs one
            // reward event.
            Assert.Equal(sc + 500, PlayerStatus.GetCurrentSC());
            Assert.Equal(3, LivesManager.instance.CurrentLives);
            Assert.Equal(rainbows + 1, PlayerStatus.GetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW));
            Assert.Equal(rewardEvents + 1, GameWorld.Events("event_reward_collected").Count);

            // The cleanup clears the win, resets the event stage and exits. Only then are the map
            // values restored, so they land outside the event context.
            ParallelProgressionPersistence.SetPlayerWon(false);
            ProgressionController.SetCurrentStageIndex(1);
            events.ExitParallelProgressionEvent();
            PlayerStatus.SetCurrentSC(sc, "test");
            // lives - 3 undoes the change from the 3 lives the reward left. For example, 5
            // original lives gives IncreaseLives(2).
            LivesManager.instance.IncreaseLives(lives - 3, "test");
            PlayerStatus.SetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW, rainbows, "test");
        }

        [Fact]
        public void EventStagesRunBesideTheMapAndALostEventLevelGoesBackToStageOne()
        {
            SpecialEventsManager events = SpecialEventsManager.Instance;
            // The map stage is read explicitly from DEFAULT, so later checks can show that event
            // stages never move it.
            int mapStage = PlayerStatus.GetCurrentStageIndex(GameContext.DEFAULT);
            Assert.True(events.EnterParallelProgressionEvent());
            ProgressionController.SetCurrentStageIndex(1);
            var before = ParallelProgressionPersistence.GetCurrentParallelProgressionData();

            // a level started then won: the reset it registered no longer applies
            ParallelProgressionPersistence.RegisterParallelProgressionReset();
            // Advancing after RegisterParallelProgressionReset counts as the win that cancels the
            // pending reset.
            ProgressionController.UpdateCurrentStageIndex(1);
            ParallelProgressionPersistence.CheckResetParallelProgression();
            Assert.Equal(2, PlayerStatus.GetCurrentStageIndex());
            Assert.Equal(mapStage, PlayerStatus.GetCurrentStageIndex(GameContext.DEFAULT));

            // a level started then lost: back to stage 1, the furthest stage kept, one more repetition
            ParallelProgressionPersistence.RegisterParallelProgressionReset();
            ParallelProgressionPersistence.CheckResetParallelProgression();
            var after = ParallelProgressionPersistence.GetCurrentParallelProgressionData();
            Assert.Equal(1, PlayerStatus.GetCurrentStageIndex());
            // FurthestStage keeps the higher of stage 2, just reached, and whatever was stored
            // before.
            Assert.Equal(Math.Max(2, before.FurthestStage), after.FurthestStage);
            Assert.Equal(before.RepeatedTimes + 1, after.RepeatedTimes);

            events.ExitParallelProgressionEvent();
            // After exit, the context-free stage index reads the map stage again.
            Assert.Equal(mapStage, PlayerStatus.GetCurrentStageIndex());
        }

        [Fact]
        public void BundleOfferShowsBuyFailsToFeedbackHUDButtonReopensExpiresAndABoughtOneGivesItsLives()
        {
            ModularBundleManager bundles = ModularBundleManager.instance;
            // The pause date is saved as a string and moved four days back for the offer checks.
            // The original string goes back at the end.
            string pauseDate = PlayerPrefs.GetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, string.Empty);
            PlayerPrefs.SetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, DateTime.Now.AddDays(-4).ToString());
            int sc = PlayerStatus.GetCurrentSC();
            ScreenManager screens = ScreenManager.instance;

            Assert.NotNull(bundles.CheckAvailableOffer());
            ModularBundlePopup popup = null;
            // The popup comes back through the callback, so the local is assigned there.
            bundles.ShowAndStartActiveOffer(p => popup = p);
            Assert.NotNull(popup);
            // Ninety frames give the popup time to fill its theme, texts and timer before they are
            // read.
            Engine.RunFrames(90);
            Assert.NotNull(popup.bundleTheme);
            // The offer's title term in the player's language; the store's prices of the plain bundle and of the cheaper offer.
            Assert.NotEqual(bundles.GetActiveOffer().bundle.titleLocaleKey, popup.headerTitleText.text);
            // Parses prices such as "$4.99" as 4.99. It strips a leading '$' and uses the
            // invariant culture, so a decimal point is read the same in any locale.
            Func<Text, decimal> price = text => decimal.Parse(text.text.TrimStart('$'), System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(price(popup.originalPriceText) > price(popup.newPriceText));
            Assert.False(string.IsNullOrEmpty(popup.timerValue.text));
            Assert.Equal(bundles.GetActiveOffer().bundle.discountAmount + "% OFF", popup.discountText.text);
            HUDElement hudButton = HUDController.instance.GetInstantiatedElement(ModularBundleManager.HUD_BUTTON_ELEMENT_ID);
            Assert.True(hudButton != null && hudButton.gameObject.activeSelf);

            // No purchase has been approved yet, so this buy fails. The feedback popup appears,
            // the bundle popup closes and SC stays the same.
            popup.buyButton.onClick.Invoke();
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_FEEDBACK_POPUP_ID) != null);
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID) == null);
            Assert.Equal(sc, PlayerStatus.GetCurrentSC());
            Assert.Equal("Purchase failed", screens.GetShownPopup<ModularBundleFeedbackPopup>(MapScreenFlowController.MODULAR_BUNDLE_FEEDBACK_POPUP_ID).titleLocalize.GetComponent<Text>().text);
            screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_FEEDBACK_POPUP_ID).Hide();
            // Closing the failure feedback brings the bundle popup back.
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID) != null);

            screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID).Hide();
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID) == null);
            // Once the popup is closed, the still-visible HUD button reopens it.
            hudButton.GetComponent<Button>().onClick.Invoke();
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID) != null);
            screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID).Hide();
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID) == null);

            // Backdates the start by duration + 1 hours, so the offer is already an hour past its
            // end. For example, a 24-hour offer now started 25 hours ago.
            bundles.GetActiveOffer().StartOffer(DateTime.Now.AddHours(-bundles.GetActiveOffer().duration - 1));
            GameWorld.RunUntil(() => bundles.GetActiveOffer() == null, 120);
            // Extra frames let the HUD react to the expiry before the button's state is checked.
            Engine.RunFrames(70);
            Assert.False(hudButton.gameObject.activeSelf);

            // Bought: the bundle's lives (a credit the shop grants) reach the lives the game counts and shows.
            var credits = TalriDor.Credits.CreditKeys.ToDictionary(k => k, TalriDor.Credits.GetCreditValue);
            int lives = LivesManager.instance.CurrentLives;
            LivesManager.instance.IncreaseLives(1 - lives, "test");
            bundles.ShowAndStartActiveOffer(p => popup = p);
            Engine.RunFrames(2);
            // Approves the bundle's product with a store receipt ahead of time, so the next buy
            // succeeds.
            StandardPurchasingModule.TestApprovePurchase(bundles.GetActiveOffer().bundle.productID, "{\"Store\":\"GooglePlay\",\"Payload\":\"{}\"}");
            popup.buyButton.onClick.Invoke();
            GameWorld.RunUntil(() => screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_FEEDBACK_POPUP_ID) != null);
            // Starting from 1 life, the bought lives must show up both in LivesManager and in
            // PlayerStatus, at 5.
            Assert.Equal(new[] { 5, 5 }, new[] { LivesManager.instance.CurrentLives, PlayerStatus.GetCurrentLives() });
            screens.GetShownPopup(MapScreenFlowController.MODULAR_BUNDLE_FEEDBACK_POPUP_ID).Hide();
            foreach (var credit in credits)
            {
                TalriDor.Credits.SetCredits(credit.Key, credit.Value, "test");
            }
            // This moves lives by the difference from the current count, back to the value read
            // before the purchase.
            LivesManager.instance.IncreaseLives(lives - LivesManager.instance.CurrentLives, "test");
            PlayerPrefs.SetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, pauseDate);
        }

        [Fact]
        public void DebugCanvasBundleTriggersPrintValidOrInvalidPerRule()
        {
            GameObject canvas = UnityEngine.Object.Instantiate(Resources.Load("FenleLixCanvas") as GameObject);
            // The true argument lets the search find the screen even if it is inactive inside the
            // canvas.
            ModularBundleTriggersTest screen = canvas.GetComponentInChildren<ModularBundleTriggersTest>(true);
            string pauseDate = PlayerPrefs.GetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, string.Empty);
            int sc = PlayerStatus.GetCurrentSC();
            int rainbows = PlayerStatus.GetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW);

            // Presses the named debug button and returns the trigger text it writes: the rule
            // name, then valid or invalid.
            Func<string, string> run = button =>
            {
                GameWorld.Press(screen, button);
                return screen.triggerText.text;
            };

            PlayerStatus.SetCurrentSC(999, "test");
            // 999 SC passes and 1000 fails, so the sclessthan rule holds only below 1000.
            Assert.Equal("sclessthan trigger\nvalid", run("TestSC"));
            PlayerStatus.SetCurrentSC(1000, "test");
            Assert.Equal("sclessthan trigger\ninvalid", run("TestSC"));

            PlayerPrefs.SetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, DateTime.Now.AddDays(-2).ToString());
            // A pause two days ago passes the daysout rule and one day ago fails it.
            Assert.Equal("daysout trigger\nvalid", run("TestDaysOut"));
            PlayerPrefs.SetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, DateTime.Now.AddDays(-1).ToString());
            Assert.Equal("daysout trigger\ninvalid", run("TestDaysOut"));

            int times = PlayerStatus.GetNumberOfTimesOnActualLevel();
            // Two more attempts on the current level, on top of whatever count was there, make the
            // consecutive-losses rule valid.
            PlayerStatus.IncrementNumberOfTimesOnActualLevel();
            PlayerStatus.IncrementNumberOfTimesOnActualLevel();
            Assert.Equal("consecutiveloses trigger\nvalid", run("TestLoses"));

            PlayerStatus.SetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW, 100, "test");
            // With 100 rainbow boosters, the boosters-less-than rule fails.
            Assert.Equal("boosterslessthan trigger\ninvalid", run("TestBoosters"));

            // The attempt count can only be reset and incremented, so it is rebuilt by
            // incrementing back up to the saved value.
            PlayerStatus.ResetNumberOfTimesOnActualLevel();
            for (int i = 0; i < times; i++)
            {
                PlayerStatus.IncrementNumberOfTimesOnActualLevel();
            }
            PlayerStatus.SetCurrentSC(sc, "test");
            PlayerStatus.SetPreGameBoosterAmount(BoosterInfo.PreGameBoosters.RAINBOW, rainbows, "test");
            PlayerPrefs.SetString(PlayerStatus.LAST_APPLICATION_PAUSE_DATE_KEY, pauseDate);
            UnityEngine.Object.Destroy(canvas);
        }
    }
}
