/*
 * Exercises the map scene through its HUD: helpers find HUD elements by id, press their buttons,
 * wait for popups by id and close them. Tests that change player state (lives, currency, stage,
 * chapter, prefs, ad settings) save it first and put it back in a finally block, since the same
 * game carries on into later tests. Changes that only take effect on a new map go through
 * ReloadMap, which waits for a fresh controller instance, and CloseAll checks that no popup is
 * left up for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CityBuilding;
using FendaDex;
using FendaDex.Persistence;
using GameServerStandIn;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valroren;
using Valroren.CityBuilding;
using Valroren.HUD;
using Valroren.ScreenFlow;
using Xunit;

namespace Tests
{
    // The map screen (scene 1 "MapScene"): its HUD buttons, the popups they open and the counters the HUD shows.
    public class MapScreenTests
    {
        public MapScreenTests()
        {
            GameWorld.Start();
        }

        static Transform Hud(string elementId, string child = null)
        {
            // With no child path the element itself is returned; otherwise the path is searched
            // under it.
            Transform element = HUDController.instance.GetInstantiatedElement(elementId).transform;
            return child == null ? element : element.Find(child);
        }

        static void Press(string elementId, string child = null)
        {
            Hud(elementId, child).GetComponent<Button>().onClick.Invoke();
            // Two frames let the click's handlers run before the caller looks for a popup.
            Engine.RunFrames(2);
        }

        static TPScreenBase Shown(string id)
        {
            return ScreenManager.instance.GetShownPopup(id);
        }

        static void Close(params string[] ids)
        {
            // An id that is not shown is skipped; a shown one is hidden and waited on until
            // ScreenManager no longer lists it.
            foreach (string id in ids)
            {
                var popup = Shown(id);
                if (popup != null)
                {
                    popup.Hide();
                    GameWorld.RunUntil(() => Shown(id) == null);
                }
            }
        }

        // Closes every popup left up, the ones that open after others close (e.g. the notification prompt) too.
        static void CloseAll()
        {
            // Five rounds of five frames catch popups queued behind the ones just closed; ToList
            // copies the ids because closing changes the shown configs.
            for (int i = 0; i < 5; i++)
            {
                Engine.RunFrames(5);
                foreach (string id in ScreenManager.instance.GetShownConfigs().Select(c => c.screenId).ToList())
                {
                    Close(id);
                }
            }
            // Fails the test if any popup survives the five rounds.
            Assert.False(ScreenManager.instance.HasShownPopups());
        }

        [Fact]
        public void MapPlaysItsMusicAndTheBackKeyAsksToQuit()
        {
            var map = MapScreenFlowController.instance;
            // The map music handle is private, so it is read by reflection to check its name and
            // that it plays.
            var music = (TPAudioHandle)typeof(MapScreenFlowController).GetField("_mapBGMLoop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(map);
            Assert.Equal("mus_tropicalmatch3_map_loop", music.Name);
            Assert.True(music.IsPlaying());

            // Escape acts as the back key and should bring up the quit popup.
            Input.SimulateKeyDown(KeyCode.Escape);
            var quit = GameWorld.WaitForPopup<QuitGamePopup>(MapScreenFlowController.QUIT_GAME_POPUP_ID);
            // Confirm quits through AppManager (Application.Quit would shut the shared game down, so it is not pressed).
            var confirm = (Delegate)typeof(QuitGamePopup).GetField("OnConfirm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(quit);
            // Only checks that OnConfirm includes AppManager.instance's QuitApp; it is never
            // invoked.
            Assert.Contains(confirm.GetInvocationList(), d => d.Method.Name == "QuitApp" && (object)d.Target == AppManager.instance);

            quit.cancelButton.onClick.Invoke();
            GameWorld.RunUntil(() => Shown(MapScreenFlowController.QUIT_GAME_POPUP_ID) == null);
            Assert.False(Application.quitRequested);
        }

        [Fact]
        public void PlayOpensPreGameWithLivesTheLivesPopupWithoutAndTheEndPopupAfterTheLastStage()
        {
            int lives = PlayerStatus.GetCurrentLives();
            int stage = PlayerStatus.GetCurrentStageIndex();
            try
            {
                // Three lives should lead to the pre-game popup, zero lives to the refill popup.
                GameWorld.SetLives(3);
                Press("MapBottomHUD", "PlayButton");
                GameWorld.WaitForPopup<TPScreenBase>("preGamePopup");
                Close("preGamePopup");

                GameWorld.SetLives(0);
                Press("MapBottomHUD", "PlayButton");
                GameWorld.WaitForPopup<RefillLivesPopUp>(LivesScreenFlow.REFILL_LIVES_POPUP_ID);
                Close(LivesScreenFlow.REFILL_LIVES_POPUP_ID);

                // UpdateCurrentStageIndex takes a change, not an index: adding last + 1 - stage
                // moves to one past the last stage, e.g. at stage 10 with last 40 it adds 31 and
                // reaches 41.
                ProgressionController.UpdateCurrentStageIndex(PlayerStatus.instance.lastStageOfMatch3Progression + 1 - stage);
                Press("MapBottomHUD", "PlayButton");
                GameWorld.WaitForPopup<TPScreenBase>(MapScreenFlowController.END_OF_MVP_POPUP_ID);
            }
            finally
            {
                // Undoes the move by the difference between the saved and current index, whatever
                // the test reached.
                ProgressionController.UpdateCurrentStageIndex(stage - PlayerStatus.GetCurrentStageIndex());
                CloseAll();
                GameWorld.SetLives(lives);
            }
        }

        [Fact]
        public void RefillLivesSpendsThePriceOrSendsToTheShopAndAskingFriendsLogsIn()
        {
            int lives = PlayerStatus.GetCurrentLives();
            int sc = PlayerStatus.GetCurrentSC();
            int price = Valroren.RemoteConfig.ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().refillPrice;
            try
            {
                GameWorld.SetLives(0);
                // Price plus 7 means one refill leaves exactly 7 and fills lives to 5.
                PlayerStatus.SetCurrentSC(price + 7, "test");
                Press("TopBar", "Lives");
                var refill = GameWorld.WaitForPopup<RefillLivesPopUp>(LivesScreenFlow.REFILL_LIVES_POPUP_ID);
                Engine.RunFrames(40);
                Assert.Equal("Out of lives", refill.titleText.text);
                Assert.Matches(@"^Next life in \d\d:\d\d$", refill.descriptionText.text);
                GameWorld.Press(refill, "RefillLayout/RefillButton");
                Assert.Equal(7, PlayerStatus.GetCurrentSC());
                Assert.Equal(5, PlayerStatus.GetCurrentLives());

                // A second refill with 7 left must not charge: the currency stays 7, a
                // tp_no_currency event is logged, the shop opens and closing it brings the refill
                // popup back.
                GameWorld.SetLives(0);
                int events = Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Count;
                GameWorld.Press(refill, "RefillLayout/RefillButton");
                Assert.Equal(7, PlayerStatus.GetCurrentSC());
                Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Skip(events), e => e.Key == "tp_no_currency");
                GameWorld.WaitForPopup<ShopPopup>("shop");
                Close("shop");
                refill = GameWorld.WaitForPopup<RefillLivesPopUp>(LivesScreenFlow.REFILL_LIVES_POPUP_ID);

                // No Facebook account answers the login: the popup closes and the not-connected popup follows.
                GameWorld.Press(refill, "RefillLayout/AskLivesButton");
                GameWorld.RunUntil(() => Shown(LivesScreenFlow.REFILL_LIVES_POPUP_ID) == null);
                GameWorld.WaitForPopup<TPScreenBase>("fbNotConnectedPopup");
                // The popup may already be gone, which a Unity null check reports as null; if it
                // still exists it must have recorded the ask.
                Assert.True(refill == null || refill.triedAskLives);
            }
            finally
            {
                CloseAll();
                PlayerStatus.SetCurrentSC(sc, "test");
                GameWorld.SetLives(lives);
            }
        }

        // The load runs on the next frame: waits for the new map (its objects built) rather than the old one.
        static void ReloadMap()
        {
            var map = MapScreenFlowController.instance;
            SceneManager.LoadScene("MapScene");
            GameWorld.RunUntil(() => MapScreenFlowController.instance != map && MapManager.Instance.Initialized && HUDController.instance.GetInstantiatedElement("TopBar") != null);
        }

        [Fact]
        public void MapVideoRewardsAFinishedAdWithACooldownAndAsksToWatchAllOtherwise()
        {
            int chapter = PlayerStatus.GetCurrentChapter();
            // The button counts as shown when the video ad HUD element is active.
            Func<bool> buttonShown = () => Hud(MapAdsManager.VIDEO_AD_ELEMENT_ID).gameObject.activeSelf;
            try
            {
                // Map ads start after the first chapter.
                PlayerStatus.SetCurrentChapter(Math.Max(chapter, 1));
                // The map reads the chapter when it loads, so it is reloaded; the button may take
                // up to 2000 frames to appear.
                ReloadMap();
                GameWorld.RunUntil(buttonShown, 2000);

                Press(MapAdsManager.VIDEO_AD_ELEMENT_ID);
                // A finished ad should lead to the reward popup and start the MapVideoAdTimer
                // clock, which then keeps the button hidden.
                GameWorld.WaitForPopup<RewardedVideoPopup>(MapScreenFlowController.REWARDED_VIDEO_POPUP_ID).Accept();
                GameWorld.WaitForPopup<RewardPopup>(MapScreenFlowController.REWARD_FEEDBACK_POPUP_ID);
                Assert.NotNull(TalriDor.Clocks.GetClock("MapVideoAdTimer"));
                Engine.RunFrames(30);
                Assert.False(buttonShown());
                CloseAll();

                // Removing the clock and reloading ends the cooldown so the button comes back for
                // the early-close case.
                TalriDor.Clocks.RemoveClock("MapVideoAdTimer");
                ReloadMap();
                GameWorld.RunUntil(buttonShown, 2000);
                // Whichever network serves the ad, it is closed early.
                GameWorld.SetRewardedVideosClosedEarly(true);
                Press(MapAdsManager.VIDEO_AD_ELEMENT_ID);
                GameWorld.WaitForPopup<RewardedVideoPopup>(MapScreenFlowController.REWARDED_VIDEO_POPUP_ID).Accept();
                GameWorld.WaitForPopup<WatchWholeVideoPopup>(MapScreenFlowController.WATCH_WHOLE_VIDEO_POPUP_ID);
            }
            finally
            {
                // Early close is switched off first so later ads play to the end, then the clock
                // and chapter are undone and the map reloaded.
                GameWorld.SetRewardedVideosClosedEarly(false);
                CloseAll();
                TalriDor.Clocks.RemoveClock("MapVideoAdTimer");
                PlayerStatus.SetCurrentChapter(chapter);
                ReloadMap();
            }
        }

        [Fact]
        public void HudCountersFollowTheWallet()
        {
            int lives = PlayerStatus.GetCurrentLives();
            int sc = PlayerStatus.GetCurrentSC();
            int shells = PlayerStatus.GetCurrentShells();
            try
            {
                // 1234 should read 1 234, with a space between thousands, and full lives show FULL
                // instead of a timer.
                PlayerStatus.SetCurrentSC(1234, "test");
                PlayerStatus.SetCurrentShells(42, "test");
                GameWorld.SetLives(5);
                Engine.RunFrames(3);
                Assert.Equal("FULL", Hud("TopBar", "Lives/Timer").GetComponent<Text>().text);
                Assert.Equal("1 234", Hud("TopBar", "SC/Count").GetComponent<Text>().text);
                Assert.Equal("42", Hud("TopBar", "Shells/Count").GetComponent<Text>().text);
                Assert.Equal("5", Hud("TopBar", "Lives/Count").GetComponent<Text>().text);

                // At four lives the count drops and, after 40 frames, the timer shows a two-digit
                // mm:ss countdown.
                GameWorld.SetLives(4);
                Engine.RunFrames(40);
                Assert.Equal("4", Hud("TopBar", "Lives/Count").GetComponent<Text>().text);
                Assert.Matches(@"^\d\d:\d\d$", Hud("TopBar", "Lives/Timer").GetComponent<Text>().text);
            }
            finally
            {
                PlayerStatus.SetCurrentSC(sc, "test");
                PlayerStatus.SetCurrentShells(shells, "test");
                GameWorld.SetLives(lives);
            }
        }

        [Fact]
        public void MissionTabletDailyRewardFacebookRewardAndNamePopupsOpenAndClose()
        {
            // Each case pairs an opening action with the popup id it should show; the name popup
            // has no HUD button, so it is opened on the controller.
            var cases = new (Action open, string id)[]
            {
                (() => Press("MapBottomHUD", "MissionTabletButton"), MapScreenFlowController.MISSION_TABLET_POPUP_ID),
                (() => Press("MapBottomHUD", "DailyRewardButton"), MapScreenFlowController.DAILY_REWARD_POPUP_ID),
                (() => Press("MapBottomHUD", "FacebookConnectButton"), "fbConnectRewardPopup"),
                (() => MapScreenFlowController.instance.ShowEnterYourNamePopUp(), MapScreenFlowController.ENTER_YOUR_NAME_POPUP_ID),
            };
            foreach (var c in cases)
            {
                try
                {
                    c.open();
                    GameWorld.WaitForPopup<TPScreenBase>(c.id);
                }
                finally
                {
                    // Closing in finally keeps a failed case from leaving its popup up; the loop
                    // still stops at the first failure.
                    Close(c.id);
                }
                Assert.Null(Shown(c.id));
            }
        }

        [Fact]
        public void WinningARatingStageAsksForARatingOnTheMap()
        {
            var status = PlayerStatus.instance;
            bool won = status.wonMatch3Stage;
            int stage = PlayerStatus.GetCurrentStageIndex();
            try
            {
                status.wonMatch3Stage = true;
                // Back from winning the first rating stage: a win moves the stage index on by one.
                ProgressionController.UpdateCurrentStageIndex(Match3Constants.ratingStages[0] + 1 - stage);
                // Loading the map with the won flag set should bring up the rating popup.
                SceneManager.LoadScene("MapScene");
                GameWorld.WaitForPopup<TPScreenBase>("ratingPopup");
            }
            finally
            {
                Close("ratingPopup");
                status.wonMatch3Stage = won;
                ProgressionController.UpdateCurrentStageIndex(stage - PlayerStatus.GetCurrentStageIndex());
                // The flag and stage are put back and the map reloaded so it no longer sees a win.
                ReloadMap();
            }
        }

        [Fact]
        public void StoryDownloadShowsTheErrorRetriesAndStoresTheChapterWithProgress()
        {
            const string error = "dlcTabletConnectionError";
            const string pack = "story_chapter_1";
            const string lastChapterKey = "LAST_DOWNLOADED_CHAPTER";
            var bar = InitializationProgressBar.instance;
            var map = MapScreenFlowController.instance;
            // The server's pack folder is swapped for a new empty one under persistentDataPath;
            // requests counts the server requests whose path names this pack.
            string serverFolder = GameServer.DlcFolder;
            string folder = Path.Combine(Application.persistentDataPath, "dlc-" + Path.GetRandomFileName());
            Func<int> requests = () => GameServer.Requests.Count(r => r.Path.Contains(pack));
            int before = requests();
            int chapter = PlayerStatus.GetCurrentChapter();
            // Whether the key existed is kept with its value, so finally can restore it or delete
            // it.
            bool hadLastChapter = TPPlayerPrefs.Instance.HasKey(lastChapterKey);
            int lastChapter = TPPlayerPrefs.Instance.Get<int>(lastChapterKey);
            try
            {
                // Chapter 1 is not shipped and the server holds no such pack: the download fails.
                GameServer.DlcFolder = folder;
                PlayerStatus.SetCurrentChapter(1);
                // With chapter 1 the fake home shows with the progress bar up, then one failed
                // request replaces it with the connection error popup.
                map.FakeHomeScreenFlow.StartFakeHome();
                GameWorld.WaitForPopup<TPScreenBase>("fakeHomeScreen");
                Assert.True(bar.InitializationBarVisibility);
                var popup = GameWorld.WaitForPopup<DLCConnectionErrorPopup>(error);
                Assert.Null(Shown("fakeHomeScreen"));
                Assert.Equal(before + 1, requests());

                // Now the server holds the chapter (a pack with no map pieces and chapter 0's bounds, so the map stays
                // the same while it stays loaded for the run): the retry (wired once the popup is up) downloads it,
                // the bar fills, the chapter is stored and the map reloads.
                Directory.CreateDirectory(Path.Combine(folder, "bundles"));
                // The descriptor file names the bundle and its content id; the bundle itself sits
                // under bundles with the pack's name.
                File.WriteAllText(Path.Combine(folder, pack + ".json"),
                    "{\"Url\":\"https://server.example/dlc/v1/bundles/" + pack + "\",\"ContentId\":\"0123456789abcdef0123456789abcdef\"}");
                File.WriteAllText(Path.Combine(folder, "bundles", pack), "{\"assets\":["
                    + "{\"type\":\"Valroren.CityBuilding.ChapterDLCConfig\",\"name\":\"ChapterDLCConfig\",\"fields\":{\"chapter\":1}},"
                    + "{\"type\":\"Valroren.CityBuilding.BGPieceList\",\"name\":\"BGPieceList\",\"fields\":"
                    + "{\"BGPieces\":[],\"BoundPosition\":[-12.83867,-1.333856],\"BoundLocalScale\":[20.48,20.4718]}}]}");
                // Retry is pressed only once the popup is fully shown.
                GameWorld.RunUntil(() => popup.IsShown);
                popup.retryButton.onClick.Invoke();
                GameWorld.WaitForPopup<TPScreenBase>("fakeHomeScreen");
                Assert.True(bar.InitializationBarVisibility);
                GameWorld.RunUntil(() => MapScreenFlowController.instance != map && MapManager.Instance.Initialized);
                // The retry adds two more requests, three in all, and the bar ends full and
                // hidden.
                Assert.Equal(before + 3, requests());
                Assert.Equal(1f, bar.InitializationProgress);
                Assert.False(bar.InitializationBarVisibility);
                // No further pack is required once this chapter is downloaded.
                Assert.Null(StoryDLCManager.Instance.GetNextRequiredDLC());
                // The game records the chapter after the current one.
                Assert.Equal(2, TPPlayerPrefs.Instance.Get<int>(lastChapterKey));
            }
            finally
            {
                CloseAll();
                bar.InitializationBarVisibility = false;
                GameServer.DlcFolder = serverFolder;
                bool deleted = false;
                // The pack is deleted from the cache and its callback awaited, so the chapter is
                // not left cached for later tests.
                TalriDor.DLC.DeleteFromCache(pack, () => deleted = true);
                GameWorld.RunUntil(() => deleted);
                if (hadLastChapter)
                {
                    TPPlayerPrefs.Instance.Set(lastChapterKey, lastChapter);
                }
                else
                {
                    TPPlayerPrefs.Instance.DeleteValue(lastChapterKey);
                }
                PlayerStatus.SetCurrentChapter(chapter);
                ReloadMap();
            }
        }
    }
}

