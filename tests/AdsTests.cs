using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AudienceNetwork;
using CityBuilding;
using FendaDex;
using FendaDex.Ads;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Common;
using FendaDex.Ads.Mediation;
using FendaDex.App;
using Firebase.Analytics;
using Game.Scripts.General;
using GameServerStandIn;
using GoogleMobileAds.Api;
using Match3;
using UnityEngine;
using UnityEngine.UI;
using Valroren.Ads;
using Valroren.HUD;
using Valroren.ScreenFlow;
using Xunit;

namespace Tests
{
    // The ads module: its config from the game server, interstitials, rewarded videos with their reward,
    // the network waterfall, the ad history, banners, native ads and dummy ads. TalriDor.Ads is the
    // module the game runs on; a "restart" or another config is a second module built by the game's own
    // factory (TPAdsFactory, as TalriDor builds it) with the game server serving that config.
    public class AdsTests : IDisposable
    {
        static readonly string CacheFile = Path.Combine(Application.persistentDataPath, "adconfig.json");

        readonly List<TPAds> started = new List<TPAds>();

        public AdsTests()
        {
            GameWorld.Start();
        }

        /// <summary>The modules a test built are shut down after it, as the lifecycle does at quit.</summary>
        public void Dispose()
        {
            foreach (ITPAppComponent ads in started)
            {
                ads.Shutdown();
            }
        }

        /// <summary>
        /// Builds the ads module as TalriDor does, with the game's ad criteria, while the game server
        /// serves the given body (null: it has no config and answers 404), and starts it as the
        /// lifecycle does: Initialize, then wait for Initialized (unless told not to wait).
        /// </summary>
        TPAds StartAds(string configBody, ISession session = null, bool wait = true)
        {
            string path = Path.Combine(Application.persistentDataPath, "ads-tests-config.json");
            File.Delete(path);
            if (configBody != null)
            {
                File.WriteAllText(path, configBody);
            }

            string served = GameServer.AdsConfigPath;
            GameServer.AdsConfigPath = path;
            try
            {
                var tutorial = new TutorialCriterion();
                var rewarded = new RewardedCriteria();
                var arguments = new TPArguments
                {
                    InterstitialLoadAdCriterion = tutorial,
                    InterstitialShowAdCriterion = tutorial,
                    RewardedLoadAdCriterion = rewarded,
                    RewardedShowAdCriterion = rewarded
                };
                session = session ?? SessionFactory.Create(1800, new AppAnalytics(SyriVik.Instance));
                TPAds ads = TPAdsFactory.Create(session, arguments, TalriDor.PrivacyPolicy);
                started.Add(ads);
                ITPAppComponent module = ads;
                module.Initialize();
                if (wait)
                {
                    GameWorld.RunUntil(module.Initialized, 300);
                }
                return ads;
            }
            finally
            {
                GameServer.AdsConfigPath = served;
            }
        }

        void StopAds(TPAds ads)
        {
            ((ITPAppComponent)ads).Shutdown();
            started.Remove(ads);
        }

        /// <summary>The parameters of each event of that name logged since the mark, values as text.</summary>
        static List<Dictionary<string, string>> Events(int mark, string name)
        {
            return GameWorld.Events(name, mark)
                .Select(e => e.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, CultureInfo.InvariantCulture)))
                .ToList();
        }

        /// <summary>How many loads of that network at that location completed since the mark.</summary>
        static int Loaded(int mark, string location, string network)
        {
            return Events(mark, "tp_ads_cache_completed")
                .Count(e => e["tadlocation"] == location && e["tadnetwork"] == network && e["tcache_completed"] == "true");
        }

        static void RunGameSeconds(float seconds)
        {
            Engine.RunFrames((int)Math.Ceiling(seconds / Engine.FrameDeltaTime));
        }

        /// <summary>The dummy ad on screen (the "DummyAd" countdown popup), or null.</summary>
        static TPDummyAd ShownDummyAd()
        {
            return UnityEngine.Object.FindObjectOfType<TPDummyAd>();
        }

        /// <summary>Presses the close button of the dummy ad on screen.</summary>
        static void CloseDummyAd()
        {
            GameWorld.Press(ShownDummyAd(), "CloseButton");
        }

        /// <summary>Shows a dummy interstitial, closes its popup as the player does and waits for whenClosed.</summary>
        static void ShowAndCloseDummyAd(IInterstitialAds interstitial, AdLocation location)
        {
            bool closed = false;
            interstitial.ShowAd(location, () => closed = true);
            Assert.False(closed);
            CloseDummyAd();
            GameWorld.RunUntil(() => closed);
        }

        /// <summary>Turns the build setting for dummy ads on for the action, then back as it was.</summary>
        static void WithDummyAds(Action action)
        {
            BuildInfoData buildInfo = TPBuildInfo.GetBuildInfo();
            bool dummyAds = buildInfo.dummyAds;
            buildInfo.dummyAds = true;
            try
            {
                action();
            }
            finally
            {
                buildInfo.dummyAds = dummyAds;
            }
        }

        /// <summary>Waits until the popup is up (shown, its buttons wired) and returns it.</summary>
        static T WaitForPopup<T>(string screenId) where T : TPScreenBase
        {
            T popup = GameWorld.WaitForPopup<T>(screenId);
            GameWorld.RunUntil(() => popup.IsShown);
            return popup;
        }

        /// <summary>Closes the popup with its close button and waits until it is gone.</summary>
        static void ClosePopup(PopupBase popup)
        {
            string screenId = popup.name;
            popup.closeButton.onClick.Invoke();
            GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup(screenId) == null);
        }

        /// <summary>Presses the map's video button and accepts the offer, as the player does.</summary>
        static void WatchMapVideo(GameObject videoButton)
        {
            videoButton.GetComponent<Button>().onClick.Invoke();
            WaitForPopup<RewardedVideoPopup>(MapScreenFlowController.REWARDED_VIDEO_POPUP_ID).acceptButton.onClick.Invoke();
        }

        const string ConfigWithDefaults = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-defaults""},
            ""networks"": [{""name"": ""dummy"", ""type"": [""interstitial""], ""interstitialWeight"": 1}], ""types"": {}}}";

        [Fact]
        public void ConfigComesFromTheServerIsCachedAndServesWhenTheServerFailsOrSendsGarbage()
        {
            string savedCache = File.ReadAllText(CacheFile);
            int requests = GameServer.Requests.Count;
            int mark = GameWorld.EventCount;
            try
            {
                TPAds fetched = StartAds(ConfigWithDefaults);
                GameServerRequest request = GameServer.Requests.Skip(requests).Single(r => r.Path == "/ads-config/v1/configs");
                Assert.Equal("store=google", request.Query);
                Assert.Equal("release", request.Headers["X-Fenbetor-Game-Build-Key"]);
                Assert.Equal(ConfigWithDefaults, File.ReadAllText(CacheFile));
                var config = Events(mark, "tp_ads_config").Single();
                Assert.Equal(new[] { "ads-tests-defaults", "success" }, new[] { config["json_identifier"], config["json_source"] });
                Assert.False(config.ContainsKey("error_msg"));

                // The parser's defaults: every type served gets "defaultScreen", and an interstitial
                // waits 30 s into the session and keeps a 60 s cut-off.
                int closed = 0;
                fetched.Interstitial.ShowAd(new AdLocation("SomeScreen"), () => closed++);
                Assert.Equal(1, closed);
                var denied = Events(mark, "tp_ads_impression_denied").Single();
                Assert.Equal(new[] { "defaultScreen", "false", "true" }, new[] { denied["tadlocation"], denied["time_to_first_ad"], denied["cut_off"] });

                // No answer from the server: the cached copy serves.
                mark = GameWorld.EventCount;
                TPAds cached = StartAds(null);
                config = Events(mark, "tp_ads_config").Single();
                Assert.Equal(new[] { "ads-tests-defaults", "cached", "connection_error" },
                    new[] { config["json_identifier"], config["json_source"], config["error_msg"] });
                cached.Interstitial.ShowAd(new AdLocation("SomeScreen"), () => closed++);
                Assert.Equal(2, closed);
                Assert.Equal("defaultScreen", Events(mark, "tp_ads_impression_denied").Single()["tadlocation"]);

                // A relaunch (shut down, then initialized again) takes the config kept in memory
                // and reports ready only once its new mediators are there.
                ITPAppComponent relaunched = cached;
                IInterstitialAds before = cached.Interstitial;
                requests = GameServer.Requests.Count;
                relaunched.Shutdown();
                relaunched.Initialize();
                Assert.False(relaunched.Initialized());
                GameWorld.RunUntil(relaunched.Initialized);
                Assert.NotSame(before, cached.Interstitial);
                Assert.Equal(requests, GameServer.Requests.Count);

                // A body that is no JSON counts as no answer: the module still starts, from the cache.
                mark = GameWorld.EventCount;
                StartAds(@"{""ads_json"": {""configs"": ");
                config = Events(mark, "tp_ads_config").Single();
                Assert.Equal(new[] { "ads-tests-defaults", "cached", "invalid_json_error" },
                    new[] { config["json_identifier"], config["json_source"], config["error_msg"] });
                Assert.Equal(ConfigWithDefaults, File.ReadAllText(CacheFile));

                // A quit before the config has come: there is nothing to shut down yet. The config
                // still comes (and is cached) after it; the mediators it makes are shut down after the test.
                ITPAppComponent quit = StartAds(ConfigWithDefaults, wait: false);
                quit.Shutdown();
                GameWorld.RunUntil(quit.Initialized);
            }
            finally
            {
                File.WriteAllText(CacheFile, savedCache);
            }
        }

        // Real-clock criteria in short: 0.5 s to the first ad and between ads, two ads per 7.2 s.
        const string InterstitialConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-interstitial"",
                ""interstitial"": {""timeToFirstAd"": 0.5, ""cutOffTimer"": 0.5}},
            ""networks"": [{""name"": ""dummy"", ""type"": [""interstitial""], ""interstitialWeight"": 1}],
            ""types"": {""interstitials"": {""EndGameScreen"": {""timeToFirstLoad"": 0, ""loadCutOffTimer"": 1,
                ""cap"": {""amount"": 2, ""period"": 0.002}}, ""NoCutOffScreen"": {""ignoreCutOff"": true, ""timeToFirstLoad"": 0, ""loadCutOffTimer"": 1}}}}}";

        [Fact]
        public void InterstitialAtEndGameScreenShowsOnlyWhenItsCriteriaAllowAndAlwaysCallsBack()
        {
            var endGame = new AdLocation("EndGameScreen");
            int stage = PlayerStatus.GetCurrentStageIndex();
            int closed = 0;
            int mark = GameWorld.EventCount;
            Func<string, string> denied = criterion => Events(mark, "tp_ads_impression_denied").Last()[criterion];
            Action waitPastCutOff = () =>
            {
                DateTime since = DateTime.UtcNow;
                GameWorld.RunUntil(() => DateTime.UtcNow - since > TimeSpan.FromSeconds(0.6), 100000);
            };
            WithDummyAds(() =>
            {
                try
                {
                    // Still in the tutorial and at once after start: refused, and whenClosed fires.
                    PlayerStatus.UpdateCurrentStage(5);
                    IInterstitialAds interstitial = StartAds(InterstitialConfig).Interstitial;
                    interstitial.ShowAd(endGame, () => closed++);
                    Assert.Equal(1, closed);
                    Assert.Equal(new[] { "false", "false", "true", "true" },
                        new[] { denied("game_criteria"), denied("time_to_first_ad"), denied("cut_off"), denied("cap") });

                    // Past the tutorial and the time to the first ad: the ad shows, and whenClosed
                    // fires when it is closed.
                    PlayerStatus.UpdateCurrentStage(12);
                    waitPastCutOff();
                    GameWorld.RunUntil(() => Loaded(mark, "EndGameScreen", "dummy") == 1);
                    ShowAndCloseDummyAd(interstitial, endGame);

                    // Within the cut-off: refused, but for a location that ignores it.
                    interstitial.ShowAd(endGame, () => closed++);
                    Assert.Equal(2, closed);
                    Assert.Equal(new[] { "false", "true" }, new[] { denied("cut_off"), denied("cap") });
                    GameWorld.RunUntil(() => Loaded(mark, "NoCutOffScreen", "dummy") == 1);
                    ShowAndCloseDummyAd(interstitial, new AdLocation("NoCutOffScreen"));

                    // After it: the second ad of the period shows; the third is over the cap.
                    waitPastCutOff();
                    GameWorld.RunUntil(() => Loaded(mark, "EndGameScreen", "dummy") == 2);
                    ShowAndCloseDummyAd(interstitial, endGame);
                    waitPastCutOff();
                    interstitial.ShowAd(endGame, () => closed++);
                    Assert.Equal(3, closed);
                    Assert.Equal(new[] { "true", "false" }, new[] { denied("cut_off"), denied("cap") });
                    Assert.Equal(2, Events(mark, "tp_ads_impression").Count(e => e["game_location"] == "EndGameScreen"));
                }
                finally
                {
                    PlayerStatus.UpdateCurrentStage(stage);
                }
            });
        }

        [Fact]
        public void MapVideoPaysItsRewardOnlyForAWatchedAd()
        {
            var screens = ScreenManager.instance;
            GameObject videoButton = HUDController.instance.GetInstantiatedElement(MapAdsManager.VIDEO_AD_ELEMENT_ID).gameObject;
            int chapter = PlayerStatus.GetCurrentChapter();
            int coins = PlayerStatus.GetCurrentSC();
            int frameRate = Application.targetFrameRate;
            int mark = GameWorld.EventCount;
            try
            {
                // Map videos come after the first chapter: the map's "MapHudButton" request (made
                // when the map opens) turns ready and unlocks the button.
                PlayerStatus.SetCurrentChapter(1);
                MapAdsManager.instance.InitRewardedAd();
                GameWorld.SetRewardedVideosClosedEarly(true);
                GameWorld.RunUntil(() => videoButton.activeSelf);

                WatchMapVideo(videoButton);
                // The game barely renders while the ad runs.
                Assert.Equal(1, Application.targetFrameRate);
                ClosePopup(WaitForPopup<WatchWholeVideoPopup>(MapScreenFlowController.WATCH_WHOLE_VIDEO_POPUP_ID));
                Assert.Equal(coins, PlayerStatus.GetCurrentSC());
                Assert.Null(screens.GetShownPopup(MapScreenFlowController.REWARD_FEEDBACK_POPUP_ID));
                Assert.Equal(frameRate, Application.targetFrameRate);

                // A new request follows; an ad watched to the end pays its coins and starts the
                // cooldown that locks the button.
                GameWorld.SetRewardedVideosClosedEarly(false);
                GameWorld.RunUntil(() => videoButton.activeSelf);
                WatchMapVideo(videoButton);
                var reward = WaitForPopup<RewardPopup>(MapScreenFlowController.REWARD_FEEDBACK_POPUP_ID);
                Assert.Equal(coins + reward.RewardAmount, PlayerStatus.GetCurrentSC());
                Assert.True(TalriDor.Clocks.GetClock(RewardedCriteria.MAP_AD_TIMER_KEY).RemainingTime.TotalSeconds > 0);
                Assert.False(videoButton.activeSelf);
                ClosePopup(reward);

                var completed = Events(mark, "tp_ads_impression_completed").Where(e => e["game_location"] == "MapHudButton").ToList();
                Assert.Equal(new[] { "false", "true" }, completed.Select(e => e["complete"]));
                // The analytics of the watched ad follow its one impression id, on its network.
                string impression = completed.Last()["timpression_id"];
                List<KeyValuePair<string, Dictionary<string, object>>> chain;
                lock (FirebaseAnalytics.LoggedEvents)
                {
                    chain = FirebaseAnalytics.LoggedEvents.Skip(mark)
                        .Where(e => e.Value.TryGetValue("timpression_id", out object id) && (string)id == impression && e.Key != "tp_ads_impression_denied")
                        .ToList();
                }
                Assert.Equal(new[] { "tp_ads_impression_requested", "tp_ads_impression_available", "tp_ads_impression", "tp_ads_impression_completed" },
                    chain.Select(e => e.Key));
                Assert.Single(chain.Skip(1).Select(e => e.Value["tadnetwork"]).Distinct());
            }
            finally
            {
                GameWorld.SetRewardedVideosClosedEarly(false);
                PlayerStatus.SetCurrentSC(coins, "AdsTests");
                TalriDor.Clocks.RemoveClock(RewardedCriteria.MAP_AD_TIMER_KEY);
                PlayerStatus.SetCurrentChapter(chapter);
            }
        }

        const string FanOnlyConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-fan""},
            ""networks"": [{""name"": ""facebookaudience"", ""type"": [""rewarded""], ""rewardedWeight"": 1,
                ""networkParams"": {""incentivizedInterstitialIds"": {""FanScreen"": ""ADS_TESTS_FAN_SCREEN"", ""defaultScreen"": ""ADS_TESTS_FAN_OTHER""}}}],
            ""types"": {""rewarded"": {""FanScreen"": {}}}}}";

        [Fact]
        public void RewardedVideoThatFailsToShowGivesNothingAndTheNextOnePaysOnce()
        {
            var screens = ScreenManager.instance;
            GameObject videoButton = HUDController.instance.GetInstantiatedElement(MapAdsManager.VIDEO_AD_ELEMENT_ID).gameObject;
            int chapter = PlayerStatus.GetCurrentChapter();
            int coins = PlayerStatus.GetCurrentSC();
            int frameRate = Application.targetFrameRate;
            int mark = GameWorld.EventCount;
            try
            {
                // With Vungle and Audience Network out of fill, the map's videos come from
                // IronSource once the ad held now is used (closed early here).
                PlayerStatus.SetCurrentChapter(1);
                Vungle.SimulateLoadFailure = true;
                RewardedVideoAd.SimulateLoadFailure = true;
                GameWorld.SetRewardedVideosClosedEarly(true);
                MapAdsManager.instance.InitRewardedAd();
                GameWorld.RunUntil(() => videoButton.activeSelf);
                WatchMapVideo(videoButton);
                ClosePopup(WaitForPopup<WatchWholeVideoPopup>(MapScreenFlowController.WATCH_WHOLE_VIDEO_POPUP_ID));
                GameWorld.SetRewardedVideosClosedEarly(false);

                // IronSource fails to show: no reward, and the game goes on.
                GameWorld.RunUntil(() => videoButton.activeSelf);
                IronSource.SimulateShowFailure = true;
                mark = GameWorld.EventCount;
                WatchMapVideo(videoButton);
                ClosePopup(WaitForPopup<WatchWholeVideoPopup>(MapScreenFlowController.WATCH_WHOLE_VIDEO_POPUP_ID));
                Assert.Equal(coins, PlayerStatus.GetCurrentSC());
                Assert.Equal(frameRate, Application.targetFrameRate);
                var error = Events(mark, "tp_ads_network_error").Single();
                Assert.Equal(new[] { "supersonic", "520" }, new[] { error["tadnetwork"], error["network_error_code"] });
                IronSource.SimulateShowFailure = false;

                // Its next video shows and pays once.
                GameWorld.RunUntil(() => videoButton.activeSelf);
                WatchMapVideo(videoButton);
                var reward = WaitForPopup<RewardPopup>(MapScreenFlowController.REWARD_FEEDBACK_POPUP_ID);
                Engine.RunFrames(10);
                Assert.Equal(coins + reward.RewardAmount, PlayerStatus.GetCurrentSC());
                Assert.Null(screens.GetShownPopup(MapScreenFlowController.WATCH_WHOLE_VIDEO_POPUP_ID));
                Assert.Equal(frameRate, Application.targetFrameRate);
                Assert.Equal(new[] { "supersonic:true" }, Events(mark, "tp_ads_impression_completed")
                    .Where(e => e["game_location"] == "MapHudButton").Select(e => e["tadnetwork"] + ":" + e["complete"]));
                ClosePopup(reward);
            }
            finally
            {
                IronSource.SimulateShowFailure = false;
                GameWorld.SetRewardedVideosClosedEarly(false);
                Vungle.SimulateLoadFailure = false;
                RewardedVideoAd.SimulateLoadFailure = false;
                PlayerStatus.SetCurrentSC(coins, "AdsTests");
                TalriDor.Clocks.RemoveClock(RewardedCriteria.MAP_AD_TIMER_KEY);
                PlayerStatus.SetCurrentChapter(chapter);
            }

            // An Audience Network video the SDK cannot show: no reward at once; the next one pays.
            var results = new List<bool>();
            var fan = new IncentivizedAdMediatorWrapper(StartAds(FanOnlyConfig).Rewarded);
            var fanScreen = new AdLocation("FanScreen");
            try
            {
                fan.CreateRequest(fanScreen);
                GameWorld.RunUntil(fan.HasAvailableAd);
                RewardedVideoAd.SimulateShowFailure = true;
                fan.ShowAd(results.Add);
                Assert.Equal(new[] { false }, results);
                RewardedVideoAd.SimulateShowFailure = false;
                fan.CreateRequest(fanScreen);
                GameWorld.RunUntil(fan.HasAvailableAd);
                fan.ShowAd(results.Add);
                GameWorld.RunUntil(() => results.Count == 2);
                Engine.RunFrames(10);
                Assert.Equal(new[] { false, true }, results);

                // A request made while the one it replaces finishes, then cancelled, leaves the
                // request made after it in place: that one still shows and pays.
                IRewardedAds ads = StartAds(FanOnlyConfig).Rewarded;
                IRewardedAdRequest nested = null;
                IRewardedObject ready = null;
                ads.GetRewardedAdRequest(fanScreen, ad => ready = ad, () => { },
                    () => nested = ads.GetRewardedAdRequest(fanScreen, ad => { }, () => { }, () => { }));
                GameWorld.RunUntil(() => ready != null);
                ready = null;
                ads.GetRewardedAdRequest(fanScreen, ad => ready = ad, () => { }, () => { });
                nested.Cancel();
                ready.ShowAd(results.Add);
                GameWorld.RunUntil(() => results.Count == 3);
                Assert.True(results[2]);
            }
            finally
            {
                RewardedVideoAd.SimulateShowFailure = false;
            }
        }

        // Rewarded at "Waterfall": Audience Network alone has weight, so it is drawn first although
        // it comes second here and the dummy has the better backfill priority.
        const string WaterfallConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-waterfall""},
            ""networks"": [
                {""name"": ""dummy"", ""type"": [""rewarded""], ""rewardedWeight"": 0, ""rewardedBackfillPriority"": 1},
                {""name"": ""facebookaudience"", ""type"": [""rewarded""], ""rewardedWeight"": 1, ""rewardedBackfillPriority"": 2, ""rewardedTryNext"": 1,
                    ""networkParams"": {""incentivizedInterstitialIds"": {
                        ""Waterfall"": ""ADS_TESTS_FAN"", ""defaultScreen"": ""ADS_TESTS_FAN_DEFAULT""}}}],
            ""types"": {""rewarded"": {""Waterfall"": {""initialLoadPriority"": 1}}}}}";

        // Rewarded at "WaterfallSilent": Audience Network alone, reached only as backfill rank 0, the first rank.
        const string SilentWaterfallConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-waterfall-silent"", ""rewarded"": {""loadCutOffTimer"": 10}},
            ""networks"": [{""name"": ""facebookaudience"", ""type"": [""rewarded""], ""rewardedWeight"": 0, ""rewardedBackfillPriority"": 0, ""rewardedTryNext"": 1,
                ""networkParams"": {""incentivizedInterstitialIds"": {""WaterfallSilent"": ""ADS_TESTS_FAN_SILENT"", ""defaultScreen"": ""ADS_TESTS_FAN_SILENT_DEFAULT""}}}],
            ""types"": {""rewarded"": {""WaterfallSilent"": {""initialLoadPriority"": 1}}}}}";

        [Fact]
        public void WaterfallTriesTheDrawnNetworkThenTheBackfillOrderMovingOnWhenANetworkIsSlowOrFails()
        {
            float frameTime = Engine.FrameDeltaTime;
            int mark = GameWorld.EventCount;
            Func<string, List<string>> waterfall = name => Events(mark, name).Where(e => e["tadlocation"] == "Waterfall")
                .Select(e => e["tadnetwork"] + ":" + (name == "tp_ads_request" ? e["tadnetwork_order"] : e["tcache_completed"] + ":" + e["aborted"])).ToList();
            WithDummyAds(() =>
            {
                try
                {
                    // Audience Network has no fill: the dummy is asked at once, and its ad (2 s)
                    // makes the location ready.
                    RewardedVideoAd.SimulateLoadFailure = true;
                    TPAds ads = StartAds(WaterfallConfig);
                    Engine.RunFrames(5);
                    Assert.Equal(new[] { "facebookaudience:1", "dummy:2" }, waterfall("tp_ads_request"));
                    Assert.Equal(new[] { "facebookaudience:false:false" }, waterfall("tp_ads_cache_completed"));
                    RunGameSeconds(2.5f);
                    var rewarded = new IncentivizedAdMediatorWrapper(ads.Rewarded);
                    rewarded.CreateRequest(new AdLocation("Waterfall"));
                    Assert.True(rewarded.HasAvailableAd());

                    // Once the ad is used the location loads again, and Audience Network is asked
                    // anew (its failed ad is not taken as loaded). Now it stays silent: after its
                    // try-next time (1 s) the dummy is asked too, and at its abort time (240 s)
                    // Audience Network's load is given up.
                    RewardedVideoAd.SimulateLoadFailure = false;
                    RewardedVideoAd.SimulateNoAnswer = true;
                    mark = GameWorld.EventCount;
                    rewarded.ShowAd(watched => { });
                    CloseDummyAd();
                    RunGameSeconds(0.5f);
                    Assert.Equal(new[] { "facebookaudience:1" }, waterfall("tp_ads_request"));
                    Assert.Empty(waterfall("tp_ads_cache_completed"));
                    RunGameSeconds(1);
                    Assert.Equal(new[] { "facebookaudience:1", "dummy:2" }, waterfall("tp_ads_request"));
                    Engine.FrameDeltaTime = 1;
                    Engine.RunFrames(240);
                    Assert.Equal(new[] { "dummy:true:false", "facebookaudience:false:true" }, waterfall("tp_ads_cache_completed"));

                    // A silent network with no network after it: past its try-next time the load
                    // still ends at its abort time, and the location loads again after the cut-off,
                    // where the ad still loading is not taken as loaded.
                    mark = GameWorld.EventCount;
                    var silent = new IncentivizedAdMediatorWrapper(StartAds(SilentWaterfallConfig).Rewarded);
                    Engine.RunFrames(260);
                    Assert.Equal(2, Events(mark, "tp_ads_request").Count(e => e["tadlocation"] == "WaterfallSilent"));
                    silent.CreateRequest(new AdLocation("WaterfallSilent"));
                    Assert.False(silent.HasAvailableAd());
                    // Once the network answers, the load after that one's abort serves the
                    // location, and no load is left pending.
                    RewardedVideoAd.SimulateNoAnswer = false;
                    GameWorld.RunUntil(silent.HasAvailableAd);
                }
                finally
                {
                    Engine.FrameDeltaTime = frameTime;
                    RewardedVideoAd.SimulateNoAnswer = false;
                    RewardedVideoAd.SimulateLoadFailure = false;
                }
            });
        }

        const string HistoryConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-history"",
                ""interstitial"": {""timeToFirstAd"": 0, ""cutOffTimer"": 0, ""loadCutOffTimer"": 1}},
            ""networks"": [{""name"": ""dummy"", ""type"": [""interstitial""], ""interstitialWeight"": 1}],
            ""types"": {""interstitials"": {""HistoryCapped"": {""timeToFirstLoad"": 0, ""cap"": {""amount"": 1, ""period"": 1}},
                ""HistoryFree"": {""timeToFirstLoad"": 0}}}}}";

        [Fact]
        public void AdHistoryAndCapsOutliveARestartAndSessionCountsStartOverWithEachSession()
        {
            var capped = new AdLocation("HistoryCapped");
            var free = new AdLocation("HistoryFree");
            int stage = PlayerStatus.GetCurrentStageIndex();
            Func<int, Dictionary<string, string>> lastImpression = mark => Events(mark, "tp_ads_impression").Last(e => e["game_location"] == "HistoryFree");
            WithDummyAds(() =>
            {
                try
                {
                    PlayerStatus.UpdateCurrentStage(12);
                    int mark = GameWorld.EventCount;
                    IInterstitialAds interstitial = StartAds(HistoryConfig).Interstitial;
                    GameWorld.RunUntil(() => Loaded(mark, "HistoryCapped", "dummy") == 1 && Loaded(mark, "HistoryFree", "dummy") == 1);
                    ShowAndCloseDummyAd(interstitial, capped);
                    ShowAndCloseDummyAd(interstitial, free);
                    var before = lastImpression(mark);
                    Assert.Equal(new[] { "1", "0" }, new[] { before["tadsession_order"], before["tadsession_loc_order"] });
                    int lifetime = int.Parse(before["taduser_order"]) + 1;

                    // A restart over the same saved data: the cap still holds, the lifetime count
                    // goes on, and the new session's counts start at zero. (The first module runs
                    // on and logs its own loads, so the restarted one is given the game time its
                    // dummy loads take: 2 s the first time, then 1 s cut-off plus 5 s.)
                    ISession session = SessionFactory.Create(0, new AppAnalytics(SyriVik.Instance));
                    mark = GameWorld.EventCount;
                    interstitial = StartAds(HistoryConfig, session).Interstitial;
                    interstitial.ShowAd(capped, null);
                    Assert.Equal("false", Events(mark, "tp_ads_impression_denied").Single()["cap"]);
                    RunGameSeconds(3);
                    ShowAndCloseDummyAd(interstitial, free);
                    var restarted = lastImpression(mark);
                    Assert.Equal(new[] { "0", "0", lifetime.ToString() },
                        new[] { restarted["tadsession_order"], restarted["tadsession_loc_order"], restarted["taduser_order"] });

                    // A pause longer than the session interval starts a new session: the count of
                    // the ad just shown starts over.
                    ITPAppComponent sessionModule = (ITPAppComponent)session;
                    sessionModule.NotifyAppPause();
                    Engine.Frame();
                    sessionModule.NotifyAppResume();
                    RunGameSeconds(7);
                    ShowAndCloseDummyAd(interstitial, free);
                    var newSession = lastImpression(mark);
                    Assert.Equal(new[] { "0", "0", (lifetime + 1).ToString() },
                        new[] { newSession["tadsession_order"], newSession["tadsession_loc_order"], newSession["taduser_order"] });
                }
                finally
                {
                    PlayerStatus.UpdateCurrentStage(stage);
                }
            });
        }

        /// <summary>A native ad view as a game would lay one out: title, call to action and images.</summary>
        static TPNativeAd NativeAdView()
        {
            var view = new GameObject("NativeAdView").AddComponent<TPNativeAd>();
            Func<string, GameObject> child = name =>
            {
                var go = new GameObject(name);
                go.transform.SetParent(view.transform);
                return go;
            };
            view.Title = child("Title").AddComponent<Text>();
            view.CallToAction = child("CallToAction").AddComponent<Text>();
            view.CallToActionButton = child("CallToActionButton").AddComponent<Button>();
            view.IconImage = child("Icon").AddComponent<Image>();
            view.AdChoicesImage = child("AdChoices").AddComponent<Image>();
            return view;
        }

        [Fact]
        public void BannerShowsHidesAndComesBackAndNativeAdsRefillAfterEachShow()
        {
            var screen = new AdLocation("MapScene");
            int mark = GameWorld.EventCount;
            IBannerAds banner = TalriDor.Ads.Banner;
            var views = new List<GameObject>();
            try
            {
                // A banner shows; a new one can show once it is hidden; one that fails to load is
                // lost and leaves the slot free.
                banner.ShowAd(screen, BannerPosition.BOTTOM);
                Engine.RunFrames(3);
                banner.HideAd();
                banner.ShowAd(screen, BannerPosition.TOP);
                Engine.RunFrames(3);
                banner.HideAd();
                MobileAds.SimulateLoadFailure = true;
                banner.ShowAd(screen, BannerPosition.TOP);
                Engine.RunFrames(3);
                MobileAds.SimulateLoadFailure = false;
                banner.ShowAd(screen, BannerPosition.TOP);
                Engine.RunFrames(3);
                var shown = Events(mark, "tp_ads_impression").Where(e => e["tadtype"] == "banner").ToList();
                Assert.Equal(3, shown.Count);
                Assert.All(shown, e => Assert.Equal(new[] { "MapScene", "defaultScreen", "adx", "1" },
                    new[] { e["game_location"], e["tadlocation"], e["tadnetwork"], e["tadnetwork_order"] }));
                Assert.Equal(new[] { 1, 2 }, shown.Skip(1).Select(e => int.Parse(e["tadsession_loc_order"]) - int.Parse(shown[0]["tadsession_loc_order"])));
                Assert.Equal("banner", Events(mark, "tp_ads_lost_impression").Single()["tadtype"]);

                // A native ad fills the game's view once, then the next one loads.
                INativeAds native = TalriDor.Ads.Native;
                GameWorld.RunUntil(() => native.HasAvailableAd(screen));
                TPNativeAd view = NativeAdView();
                views.Add(view.gameObject);
                var parent = new GameObject("NativeAdSlot").transform;
                views.Add(parent.gameObject);
                TPNativeAd ad = native.ShowAd(screen, view, parent);
                Assert.Equal(parent, ad.transform.parent);
                Assert.Equal("Ad", ad.Title.text);
                Assert.NotNull(ad.IconImage.sprite);
                Assert.False(native.HasAvailableAd(screen));
                Assert.Null(native.ShowAd(screen, view, parent));
                GameWorld.RunUntil(() => native.HasAvailableAd(screen));
                var impression = Events(mark, "tp_ads_impression").Single(e => e["tadtype"] == "native");
                Assert.Equal(new[] { "facebookaudience", "1" }, new[] { impression["tadnetwork"], impression["tadnetwork_order"] });
            }
            finally
            {
                MobileAds.SimulateLoadFailure = false;
                banner.HideAd();
                views.ForEach(UnityEngine.Object.Destroy);
            }
        }

        const string DummyConfig = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-dummy"", ""rewarded"": {""loadCutOffTimer"": 10}},
            ""networks"": [{""name"": ""dummy"", ""type"": [""rewarded""], ""rewardedWeight"": 1}],
            ""types"": {""rewarded"": {""DummyScreen"": {}}}}}";

        [Fact]
        public void DummyAdsShowTheCountdownPopupOnlyWhenTheBuildAsksAndRewardOnlyACountdownWatchedToTheEnd()
        {
            var location = new AdLocation("DummyScreen");
            var results = new List<bool>();

            // Without the build setting a config naming the dummy network serves nothing.
            TPAds withoutDummies = StartAds(DummyConfig);
            var rewarded = new IncentivizedAdMediatorWrapper(withoutDummies.Rewarded);
            rewarded.CreateRequest(location);
            RunGameSeconds(3);
            Assert.False(rewarded.HasAvailableAd());
            StopAds(withoutDummies);

            WithDummyAds(() =>
            {
                rewarded = new IncentivizedAdMediatorWrapper(StartAds(DummyConfig).Rewarded);
                rewarded.CreateRequest(location);
                RunGameSeconds(2.5f);
                rewarded.ShowAd(results.Add);
                Assert.Equal("05", ShownDummyAd().timeRemaining.text);
                CloseDummyAd();
                GameWorld.RunUntil(() => results.Count == 1);
                Assert.Null(ShownDummyAd());

                // The next dummy ad is ready 10 s (the load cut-off) plus 15 s later; its
                // countdown runs to "OK!" and the player's close then pays the reward.
                rewarded.CreateRequest(location);
                RunGameSeconds(26);
                rewarded.ShowAd(results.Add);
                RunGameSeconds(5.5f);
                Assert.Equal("OK!", ShownDummyAd().timeRemaining.text);
                Assert.Single(results);
                CloseDummyAd();
                GameWorld.RunUntil(() => results.Count == 2);
                Assert.Equal(new[] { false, true }, results);
                // The next dummy ad loads before the module is shut down.
                RunGameSeconds(26);
            });
        }
    }
}
