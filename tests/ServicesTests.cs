/*
 * Runs the services TalriDor builds at start and checks what each one records or returns:
 * analytics user properties and events, session starts, remote-config values, stored privacy
 * consent, local save restore with a full relaunch, installation and Facebook login, and persisted
 * clocks. Every test reads and changes the same TalriDor services, prefs and analytics log, so
 * each puts back what it altered (mute state, consent, wallet, clocks, host overrides, files)
 * before it ends. Where a test needs a second start of a module, it constructs and initializes a
 * new instance over the same saved data and checks that the instance reads what the first one
 * wrote. Waits on asynchronous work go through GameWorld.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Facebook.Unity;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using FendaDex;
using FendaDex.App;
using FendaDex.GarroNor.Time;
using FendaDex.InteractionAndInterface;
using FendaDex.Persistence;
using FendaDex.PrivacyPolicy;
using GameServerStandIn;
using Match3;
using Player;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Valroren;
using Xunit;

namespace Tests
{
    // The framework services as TalriDor builds them at start: analytics, sessions, remote config, privacy
    // consent, local saves, game auth and login, real-world clocks.
    public class ServicesTests
    {
        /// <summary>
        /// Every test calls GameWorld.Start through this constructor before its body runs, so each
        /// test begins from a started game.
        /// </summary>
        public ServicesTests()
        {
            GameWorld.Start();
        }

        /// <summary>
        /// Reads one analytics user property under a lock on the property dictionary itself and
        /// returns null when the property was never set, so a missing property fails an equality
        /// check instead of throwing.
        /// </summary>
        static string UserProperty(string name)
        {
            lock (FirebaseAnalytics.UserProperties)
            {
                string value;
                return FirebaseAnalytics.UserProperties.TryGetValue(name, out value) ? value : null;
            }
        }

        [Fact]
        public void StartSendsCreationDateInstallAndSessionStartToFirebase()
        {
            // DateTime.MinValue is the fallback when no creation date is stored; it would then
            // fail the one-day check below.
            var firstRun = TPPlayerPrefs.Instance.Get<DateTime>("tp_creation_date", DateTime.MinValue);
            Assert.Equal(firstRun.ToString("yyyyMMdd"), UserProperty("creation_date"));
            Assert.True(DateTime.Today - firstRun.Date <= TimeSpan.FromDays(1));

            // Assert.Single also fails if a second install event was sent, so exactly one install
            // is recorded for the run.
            var install = Assert.Single(GameWorld.Events("tp_install"));
            Assert.Equal("Online", install["device_status"]);
            Assert.Equal("false", install["resumed_app"]);
            Assert.True((double)install["load_duration_mili"] >= 0);
            // The next start reads this flag and is no install.
            Assert.True(TPPlayerPrefs.Instance.Get<bool>("notFirstSession", false));

            var session = GameWorld.Events("tp_session_start").First();
            // The keys are sorted before comparing, so the session event must carry exactly these
            // three parameters in any order.
            Assert.Equal(new[] { "device_status", "load_duration_mili", "resumed_app" }, session.Keys.OrderBy(k => k));
            Assert.True(int.Parse(UserProperty("cumulative_sessions")) >= 1);
        }

        /// <summary>
        /// A clock whose time moves only when the test assigns Now, so pauses of an exact length
        /// can be simulated without waiting.
        /// </summary>
        class TestClock : ITimeService
        {
            public DateTime Now = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc);

            public DateTime UtcNow()
            {
                return Now;
            }
        }

        [Fact]
        public void ASessionStartsAtStartAndAgainAfterMoreThan1800SecondsAway()
        {
            // TalriDor's session: the start was one; a short pause is none.
            Assert.NotNull(UserProperty("sound_state"));
            // An immediate pause and resume add no time away, so the session count must not
            // change.
            int sessions = GameWorld.Events("tp_session_start").Count;
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
            Assert.Equal(sessions, GameWorld.Events("tp_session_start").Count);

            // Time away: the session module through its factory over a test clock, joined to the audio
            // analytics as TalriDor joins them.
            var clock = new TestClock();
            // 1800 is the gap in seconds that the assertions below show must be exceeded before a
            // return counts as a new session.
            Session session = SessionFactory.Create(1800, new AppAnalytics(SyriVik.Instance), clock);
            AudioAnalyticsHandlerFactory.Create(session, new ValrorenPlayerAudioConfigProvider(), SyriVik.Instance);
            int starts = 0;
            session.SessionStart += (sender, args) => starts++;
            ITPAppComponent module = session;
            // The player's mute setting is shared state, so it is saved here and put back at the
            // end of the test.
            MuteSettings mute = PlayerStatus.GetMuteStatus();
            PlayerStatus.SetMuteStatus(MuteSettings.MuteSFX);

            // Initialize starts the first session, and with only the sound effects muted the audio
            // handler reports sound_state as "100-sfx_off-speaker-app".
            module.Initialize();
            Assert.Equal(1, starts);
            Assert.Equal("100-sfx_off-speaker-app", UserProperty("sound_state"));

            // Away for exactly 1800 seconds: the start count stays at 1, so a gap equal to the
            // limit is not a new session.
            module.NotifyAppPause();
            clock.Now = clock.Now.AddSeconds(1800);
            module.NotifyAppResume();
            Assert.Equal(1, starts);

            PlayerStatus.SetMuteStatus(MuteSettings.MuteBGM);
            int cumulative = int.Parse(UserProperty("cumulative_sessions"));
            // Focus loss also starts the away time: 1800.5 seconds later the count reaches 2, so
            // only a gap above 1800 counts.
            module.NotifyLostFocus();
            clock.Now = clock.Now.AddSeconds(1800.5);
            module.NotifyGotFocus();
            // Both the focus and the resume notification arrive after the gap, yet the count rises
            // by one only, so one return gives one session.
            module.NotifyAppResume();
            Assert.Equal(2, starts);
            // The module logs through the same analytics as the game, so the global event count
            // grows by its two starts: the one from Initialize and the one after the gap.
            Assert.Equal(sessions + 2, GameWorld.Events("tp_session_start").Count);
            Assert.Equal(cumulative + 1, int.Parse(UserProperty("cumulative_sessions")));
            Assert.Equal("100-music_off-speaker-app", UserProperty("sound_state"));

            // Restores the mute setting saved above so later tests see the player's original audio
            // state.
            PlayerStatus.SetMuteStatus(mute);
        }

        /// <summary>
        /// The remote-config keys the game reads; each one must have a shipped default that parses
        /// as JSON.
        /// </summary>
        static readonly string[] RemoteConfigKeysTheGameReads =
        {
            "AdsRemoteConfig", "AdsRemoteConfigNew", "BoosterRemoteConfig", "BoosterRemoteConfigNew",
            "BundleOffersRemoteConfig", "BundleOffersRemoteConfigNew", "CustomizationRemoteConfig", "DefaultCredits",
            "FacebookConnectRewardRemoteConfig", "FacebookConnectRewardRemoteConfigNew", "LivesRemoteConfig",
            "LivesRemoteConfigNew", "LocalNotificationsRemoteConfig", "MapVideoAdRemoteConfig", "MapVideoAdRemoteConfigNew",
            "Match3RemoteConfig", "Match3RemoteConfigNew", "Match3TutorialRemoteConfig", "MissionRemoteConfig",
            "MoreMovesSpecialOfferRemoteConfig", "PlayerRemoteConfig", "ProgressionRemoteConfig", "ShopRemoteConfig",
            "ShopRemoteConfigNew"
        };

        /// <summary>
        /// A new TPRemoteConfig fetches on Initialize; once it is initialized,
        /// TalriDor.RemoteConfig returns the fetched values, which the assertions after each call
        /// rely on.
        /// </summary>
        static void StartAnotherRemoteConfig()
        {
            ITPAppComponent remoteConfig = new TPRemoteConfig();
            remoteConfig.Initialize();
            GameWorld.RunUntil(remoteConfig.Initialized);
        }

        [Fact]
        public void RemoteConfigServesTheShippedDefaultsAndAFetchedValueOverridesThem()
        {
            // The shipped defaults come from the TPRemoteConfigDefaults resource and are indexed
            // by key for comparison.
            var shipped = Resources.Load<TPRemoteConfigDefaults>("TPRemoteConfigDefaults").entries.ToDictionary(e => e.key, e => e.value);
            foreach (string key in RemoteConfigKeysTheGameReads)
            {
                Assert.True(shipped.ContainsKey(key), key + " is not shipped");
                Assert.Equal(shipped[key], TalriDor.RemoteConfig.GetValue(key));
                // JsonDocument.Parse throws on malformed JSON, which fails the test; the parsed
                // document is disposed at once because only parsing is checked.
                JsonDocument.Parse(shipped[key]).Dispose();
            }
            Assert.Equal(string.Empty, TalriDor.RemoteConfig.GetValue("NoSuchKey"));

            // The server's value is fetched at the next start and overrides the default.
            const string fetched = "{\"maxLives\":9}";
            // Only the "New" key gets a server value, so the older LivesRemoteConfig key must
            // still read its shipped default.
            FirebaseRemoteConfig.ServerValues["LivesRemoteConfigNew"] = fetched;
            StartAnotherRemoteConfig();
            Assert.Equal(fetched, TalriDor.RemoteConfig.GetValue("LivesRemoteConfigNew"));
            Assert.Equal(shipped["LivesRemoteConfig"], TalriDor.RemoteConfig.GetValue("LivesRemoteConfig"));

            // Clearing the server values and fetching again returns the key to its shipped
            // default, so a fetched value does not outlive the server's copy.
            FirebaseRemoteConfig.ServerValues.Clear();
            StartAnotherRemoteConfig();
            Assert.Equal(shipped["LivesRemoteConfigNew"], TalriDor.RemoteConfig.GetValue("LivesRemoteConfigNew"));
        }

        [Fact]
        public void ConsentIsStoredAndReloadedAndThePagesOpenWithAppAndLocale()
        {
            IPrivacyPolicy policy = TalriDor.PrivacyPolicy;
            bool before = policy.HasConsented;
            // Builds a fresh privacy-policy module over the same serializer and reads the consent
            // it loads on Initialize, which shows what the next start would see.
            Func<bool> consentAtNextStart = () =>
            {
                var next = new FendaDex.PrivacyPolicy.PrivacyPolicy(null, TPObjectSerializer.Instance,
                    new PrivacyPolicyAnalytics(SyriVik.Instance), new WebUtils());
                ((ITPAppComponent)next).Initialize();
                return ((IPrivacyPolicy)next).HasConsented;
            };

            policy.SetConsent(true);
            Assert.True(policy.HasConsented);
            Assert.True(consentAtNextStart());
            policy.SetConsent(false);
            Assert.False(policy.HasConsented);
            Assert.False(consentAtNextStart());
            // The last consent event records the change from true to false, with both statuses as
            // strings.
            var changed = GameWorld.Events("tp_privacy_consent_changed").Last();
            Assert.Equal("false", changed["new_status"]);
            Assert.Equal("true", changed["previous_status"]);

            policy.OpenPrivacyPolicy();
            // Both pages are opened with the same query, built from the app identifier and the
            // system language.
            string query = "/?app=" + Application.identifier + "&locale=" + Application.systemLanguage;
            Assert.Equal("http://pp.lannedex.com" + query, Application.lastOpenedURL);
            policy.OpenTermsOfService();
            Assert.Equal("http://tos.lannedex.com" + query, Application.lastOpenedURL);
            Assert.NotEmpty(GameWorld.Events("tp_opened_pp"));
            Assert.NotEmpty(GameWorld.Events("tp_opened_tos"));

            // Puts the player's consent back to the value it had before the test.
            policy.SetConsent(before);
        }

        [Fact]
        public void RestoringALocalSaveBringsTheWalletBackAndRelaunchesTheGame()
        {
            // The wallet balance is saved so it can be restored at the end; 600 is then the value
            // captured in the save slot.
            int sc = PlayerStatus.GetCurrentSC();
            PlayerStatus.SetCurrentSC(600, "test");

            // Save writes a slot file into a LocalSaves folder under the persistent data path, and
            // GetSaveFiles lists it with the same path and id.
            var slot = TalriDor.LocalSave.Save();
            Assert.Equal(Path.Combine(Application.persistentDataPath, "LocalSaves"), Path.GetDirectoryName(slot.FilePath));
            Assert.Contains(TalriDor.LocalSave.GetSaveFiles(), s => s.FilePath == slot.FilePath && s.SaveId == slot.SaveId);

            PlayerStatus.SetCurrentSC(1377, "test");
            // A save made by a newer game (its fixtures are ahead of these) is not restored.
            var prefs = TPPlayerPrefs.Instance;
            int fixtures = prefs.Get("GameFixVersion", 0);
            prefs.Set("GameFixVersion", fixtures - 1);
            // With the stored fixture version one below the save's, Load refuses the slot: the
            // game stays initialized and the balance stays at 1377 rather than 600. The version is
            // put back right after.
            TalriDor.LocalSave.Load(slot);
            prefs.Set("GameFixVersion", fixtures);
            Assert.True(TalriDor.IsInitialized);
            Assert.Equal(1377, PlayerStatus.GetCurrentSC());

            var log = new List<string>();
            var errors = new List<string>();
            // Records every log message and keeps errors and exceptions apart, so the relaunch is
            // checked both for the scene load message and for having no errors.
            Action<LogType, string> record = (type, message) =>
            {
                log.Add(message);
                // An ad network that has nothing to show (earlier tests set the ad stand-ins) is not a relaunch fault.
                if ((type == LogType.Error || type == LogType.Exception) && !message.Contains("No more ad networks available"))
                {
                    errors.Add(message);
                }
            };
            Engine.LogWritten += record;
            // The install count and the current interstitial object are captured first, so the
            // relaunch can be shown to add no install and to create new ads.
            int installs = GameWorld.Events("tp_install").Count;
            var interstitials = TalriDor.Ads.Interstitial;
            // With matching versions Load restores the slot and restarts the game, so TalriDor
            // reports not initialized right afterwards.
            TalriDor.LocalSave.Load(slot);

            Assert.False(TalriDor.IsInitialized);
            // Up to 3000 frames are allowed for the relaunch to reach the first game scene.
            GameWorld.RunUntil(Scenes.FirstGameSceneIsActive, 3000);
            // The relaunched wallet is read from the restored TPDB.
            Assert.Equal(600, PlayerStatus.GetCurrentSC());
            // The game then runs on (the ads' first loads come within 40 s).
            Engine.RunFrames(1300);
            Engine.LogWritten -= record;

            Assert.Contains(log, m => m.Contains("loaded scene 'Initialization'"));
            Assert.Empty(errors);
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            Assert.Equal(installs, GameWorld.Events("tp_install").Count);
            // The relaunch made new ads; the ones from before are shut down and load or show no more.
            Assert.NotSame(interstitials, TalriDor.Ads.Interstitial);
            int events = FirebaseAnalytics.LoggedEvents.Count;
            bool closed = false;
            // The old interstitial object is shut down: ShowAd calls its close callback at once
            // and logs no analytics event.
            interstitials.ShowAd(new FendaDex.Ads.AdLocation("EndGameScreen"), () => closed = true);
            Assert.True(closed);
            Assert.Equal(events, FirebaseAnalytics.LoggedEvents.Count);

            PlayerStatus.SetCurrentSC(sc, "test");
            // The slot file is deleted so saves do not pile up across runs.
            File.Delete(slot.FilePath);
        }

        /// <summary>
        /// Keeps the last answer of a login or logout callback; Success stays null until an answer
        /// arrives, which the waits below poll for, and the provider is ignored.
        /// </summary>
        class LoginResult
        {
            public bool? Success;
            public string Message;

            public void Answer(bool success, string message, Providers provider)
            {
                Success = success;
                Message = message;
            }
        }

        [Fact]
        public void AuthLogsInWithTheInstallationAtStartAndFacebookLoginThenLogoutCompletes()
        {
            // At start: an anonymous game user for this installation.
            var auth = TalriDor.Auth;
            // An installation id is stored in PlayerPrefs at start and the game user is anonymous.
            Assert.NotEqual("", PlayerPrefs.GetString("TPAuthInstallationId", ""));
            string anonymousUser = auth.GetGameUserId();
            Assert.NotEqual("", anonymousUser);
            Assert.True(auth.IsAnonymous());

            int requests = GameServer.Requests.Count;
            int fbEvents = GameWorld.Events("tp_facebook_login").Count;
            // Cloud save is switched on so the Facebook link can be checked to sync; it is
            // switched off again at the end.
            TalriDor.CloudSave.EnableServices();
            // A GUID in the user id makes every run a new Facebook user, so the server path is
            // always login-not-found followed by link.
            FB.TestLoginResult = new AccessToken("fb-token", "fb-user-" + Guid.NewGuid().ToString("N"));
            var login = new LoginResult();
            TalriDor.Login.Login(login.Answer, Providers.Facebook);
            // The wait ends only when the callback has answered and the Facebook login event has
            // arrived, because the event may come after the answer.
            GameWorld.RunUntil(() => login.Success != null && GameWorld.Events("tp_facebook_login").Count > fbEvents);

            // A new Facebook user is linked to the installation's account, which the cloud save syncs.
            Assert.True(login.Success, login.Message);
            Assert.Equal(FB.TestLoginResult.UserId, TalriDor.Login.LoggedUser.UserId);
            var facebookAuth = GameServer.Requests.Skip(requests).Where(r => r.Path.StartsWith("/auth/v3/users/actions/facebook/"));
            // Only the Facebook auth calls made after this test began are kept; each is reduced to
            // its last path segment and status, for example "login 404" then "link 200".
            Assert.Equal(new[] { "login 404", "link 200" }, facebookAuth.Select(r => r.Path.Split('/').Last() + " " + r.StatusCode));
            Assert.False(auth.IsAnonymous());
            Assert.Equal(anonymousUser, auth.GetGameUserId());
            // The cloud save stores its last synced save id under a key that ends with the game
            // user id, so the linked account keeps the anonymous user's saves.
            Assert.True(PlayerPrefs.HasKey("TPCloudSaveLastSyncedSaveId_" + anonymousUser));
            var loggedIn = GameWorld.Events("tp_facebook_login").Last();
            Assert.Equal("login", loggedIn["fb_action"]);
            Assert.Equal(FB.TestLoginResult.UserId, loggedIn["fb_id"]);

            var logout = new LoginResult();
            TalriDor.Login.Logout(logout.Answer, Providers.Facebook);
            // The wait also needs a non-empty game user id, because after logout a new anonymous
            // user has to be created before the logout is complete.
            GameWorld.RunUntil(() => logout.Success != null && auth.GetGameUserId() != "");
            Assert.True(logout.Success, logout.Message);
            Assert.False(TalriDor.Login.IsLoggedIntoSocial());
            Assert.Null(TalriDor.Login.LoggedUser);
            Assert.Equal("logout", GameWorld.Events("tp_facebook_login").Last()["fb_action"]);
            Assert.True(auth.IsAnonymous());
            // Logout creates a different anonymous user instead of restoring the one from before
            // the login.
            Assert.NotEqual(anonymousUser, auth.GetGameUserId());
            // The cloud save follows the new anonymous user.
            bool uploaded = false;
            // An upload that resolves shows the cloud save works for the new anonymous user.
            TalriDor.CloudSave.Upload().Then(() => uploaded = true).Done();
            GameWorld.RunUntil(() => uploaded);

            // Clears the Facebook login result and switches cloud save off so later tests start
            // without either.
            FB.TestLoginResult = null;
            TalriDor.CloudSave.DisableServices();
        }

        [Fact]
        public void AnOfflineFacebookLoginIsRejectedReportedAndUndone()
        {
            // Port 0 makes the system pick a free port; the listener is stopped straight away, so
            // requests to that address find nothing listening and fail.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The current host overrides are copied before every game-server host is pointed at
            // the closed port, so the finally block can put them back.
            var overrides = new Dictionary<string, string>(UnityWebRequest.HostOverrides);
            foreach (string host in UnityWebRequest.GameServerHosts)
            {
                UnityWebRequest.HostOverrides[host] = closed;
            }

            string user = TalriDor.Auth.GetGameUserId();
            var login = new LoginResult();
            var reported = new LoginResult();
            ITPLoginResult onLogin = reported.Answer;
            FendaDex.Auth.TPAuthResult token = null;
            // The finally block restores the hosts and the Facebook result before any assertion
            // runs, so a failure here does not leave later tests offline.
            try
            {
                FB.TestLoginResult = new AccessToken("fb-token", "fb-offline-user");
                TalriDor.Login.OnLogin += onLogin;
                TalriDor.Login.Login(login.Answer, Providers.Facebook);
                GameWorld.RunUntil(() => login.Success != null);
                // A token request after the failed login is also expected to fail offline.
                TalriDor.Auth.GetGameIdToken(result => token = result, Providers.Firebase);
                GameWorld.RunUntil(() => token != null);
            }
            finally
            {
                TalriDor.Login.OnLogin -= onLogin;
                FB.TestLoginResult = null;
                foreach (var pair in overrides)
                {
                    UnityWebRequest.HostOverrides[pair.Key] = pair.Value;
                }
            }

            // Both the login callback and the OnLogin subscriber get the failure, and no social
            // user remains logged in.
            Assert.False(login.Success);
            Assert.Contains("Facebook login failed", login.Message);
            Assert.False(reported.Success);
            Assert.False(TalriDor.Login.IsLoggedIntoSocial());
            Assert.Null(TalriDor.Login.LoggedUser);
            Assert.False(token.Success);

            // The undo logged the game user out and its re-login failed offline: back online, the
            // installation login brings the same user back.
            var again = new LoginResult();
            // With the hosts restored, the installation login brings back the game user from
            // before the failed Facebook login.
            TalriDor.Login.Login(again.Answer, Providers.Firebase);
            GameWorld.RunUntil(() => again.Success != null);
            Assert.True(again.Success, again.Message);
            Assert.Equal(user, TalriDor.Auth.GetGameUserId());
        }

        [Fact]
        public void AClockKeepsItsRemainingTimeAcrossARestart()
        {
            // The range 590 to 600 allows for time spent between setting the clock and reading it.
            var set = TalriDor.Clocks.SetClock("services test clock", 600);
            Assert.InRange(set.RemainingTime.TotalSeconds, 590, 600);

            // A second clocks module built by Create loads the persisted clock and gets the same
            // end time, so the remaining time keeps running across the restart.
            ITPRealWorldClocks next = TPRealWorldClocks.Create();
            ((ITPAppComponent)next).Initialize();
            var restored = next.GetClock("services test clock");
            Assert.Equal(set.EndTime, restored.EndTime);
            Assert.InRange(restored.RemainingTime.TotalSeconds, 590, 600);
            Assert.InRange(restored.ElapsedTime.TotalSeconds, 0, 10);

            TalriDor.Clocks.RemoveClock("services test clock");
            // After RemoveClock, a freshly created module finds no clock by that name, so the
            // removal was persisted too.
            Assert.Null(TPRealWorldClocks.Create().GetClock("services test clock"));
        }
    }
}
