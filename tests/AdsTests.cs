using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FendaDex;
using FendaDex.Ads;
using FendaDex.App;
using Firebase.Analytics;
using Game.Scripts.General;
using GameServerStandIn;
using UnityEngine;
using Valroren.Ads;
using Xunit;

namespace Tests
{
    // The ads module: its config from the game server, interstitials, rewarded videos with their reward,
    // the network waterfall, the ad history, banners, native ads and dummy ads. TalriDor.Ads is the
    // module the game runs on; a "restart" or another config is a second module built by the game's own
    // factory (TPAdsFactory, as TalriDor builds it) with the game server serving that config.
    public class AdsTests
    {
        static readonly string CacheFile = Path.Combine(Application.persistentDataPath, "adconfig.json");

        public AdsTests()
        {
            GameWorld.Start();
        }

        /// <summary>
        /// Builds the ads module as TalriDor does, with the game's ad criteria, while the game server
        /// serves the given body (null: it has no config and answers 404), and starts it as the
        /// lifecycle does: Initialize, then wait for Initialized.
        /// </summary>
        static TPAds StartAds(string configBody, ISession session = null)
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
                ITPAppComponent module = ads;
                module.Initialize();
                GameWorld.RunUntil(module.Initialized, 300);
                return ads;
            }
            finally
            {
                GameServer.AdsConfigPath = served;
            }
        }

        static int EventMark()
        {
            lock (FirebaseAnalytics.LoggedEvents)
            {
                return FirebaseAnalytics.LoggedEvents.Count;
            }
        }

        /// <summary>The parameters of each event of that name logged since the mark, values as text.</summary>
        static List<Dictionary<string, string>> Events(int mark, string name)
        {
            lock (FirebaseAnalytics.LoggedEvents)
            {
                return FirebaseAnalytics.LoggedEvents.Skip(mark).Where(e => e.Key == name)
                    .Select(e => e.Value.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, CultureInfo.InvariantCulture)))
                    .ToList();
            }
        }

        const string ConfigWithDefaults = @"{""ads_json"": {""configs"": {""jsonIdentifier"": ""ads-tests-defaults""},
            ""networks"": [{""name"": ""dummy"", ""type"": [""interstitial""], ""interstitialWeight"": 1}], ""types"": {}}}";

        [Fact]
        public void ConfigComesFromTheServerIsCachedAndServesWhenTheServerFailsOrSendsGarbage()
        {
            string savedCache = File.ReadAllText(CacheFile);
            int requests = GameServer.Requests.Count;
            int mark = EventMark();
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
                mark = EventMark();
                TPAds cached = StartAds(null);
                config = Events(mark, "tp_ads_config").Single();
                Assert.Equal(new[] { "ads-tests-defaults", "cached", "connection_error" },
                    new[] { config["json_identifier"], config["json_source"], config["error_msg"] });
                cached.Interstitial.ShowAd(new AdLocation("SomeScreen"), () => closed++);
                Assert.Equal(2, closed);
                Assert.Equal("defaultScreen", Events(mark, "tp_ads_impression_denied").Single()["tadlocation"]);

                // A body that is no JSON counts as no answer: the module still starts, from the cache.
                mark = EventMark();
                StartAds(@"{""ads_json"": {""configs"": ");
                config = Events(mark, "tp_ads_config").Single();
                Assert.Equal(new[] { "ads-tests-defaults", "cached", "invalid_json_error" },
                    new[] { config["json_identifier"], config["json_source"], config["error_msg"] });
                Assert.Equal(ConfigWithDefaults, File.ReadAllText(CacheFile));
            }
            finally
            {
                File.WriteAllText(CacheFile, savedCache);
            }
        }
    }
}
