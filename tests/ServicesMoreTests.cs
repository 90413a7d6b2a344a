/*
 * Tests that drive the game's running services end to end: Facebook login and lives, cloud save,
 * push token registration, DLC download, audio and the rating prompt. Each test first records the
 * state it will change, such as currency, lives, prefs, folders, mute settings or the stage index.
 * It then acts through UI buttons or service calls and runs frames until the asynchronous work
 * settles. It checks game state, logged analytics events and the recorded SDK or server traffic,
 * and restores the recorded state in a finally block. The Settle and Download helpers turn
 * promises and downloads into blocking calls by polling frames with GameWorld.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using FendaDex;
using FendaDex.Persistence;
using FendaDex.PushNotifications;
using FendaDex.SaveArchive;
using FendaDex.Social;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.Storage;
using GameServerStandIn;
using Match3;
using Player;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Valroren.CityBuilding;
using Valroren.HUD;
using Valroren.RemoteConfig;
using Valroren.ScreenFlow;
using Valroren.Social;
using Valroren.Utils;
using Xunit;

namespace Tests
{
    // The framework services the game reaches through TalriDor: cloud save, social, push, DLC, rating and audio.
    public class ServicesMoreTests
    {
        public ServicesMoreTests()
        {
            // xUnit builds a new instance of the class for every test, so GameWorld.Start runs
            // before each one.
            GameWorld.Start();
        }

        /// <summary>Runs frames until the promise settles; returns its error, or null when it resolved.</summary>
        static Exception Settle(IPromise promise)
        {
            bool done = false;
            Exception error = null;
            // Both branches set done, so the wait ends whether the promise resolves or rejects.
            // Only a rejection stores an exception, which is why a null return means success.
            promise.Then(() => done = true).Catch(e => { error = e; done = true; });
            GameWorld.RunUntil(() => done);
            return error;
        }

        static string Request(string id, string actionType, string from, string to)
        {
            // Builds one app request in the JSON shape the Facebook SDK returns. The object id is
            // the lives object, and the tests pass "send" for a gift or "askfor" for a request as
            // actionType. from and to are user ids, and they decide which side claims or answers.
            return "{\"id\":\"" + id + "\",\"action_type\":\"" + actionType + "\",\"object\":{\"id\":\"" + FacebookConstants.LIVES_OBJECT_ID
                + "\",\"title\":\"Life\"},\"message\":\"m\",\"data\":\"lives\",\"from\":{\"id\":\"" + from + "\",\"name\":\"F\"},\"to\":{\"id\":\""
                + to + "\",\"name\":\"T\"},\"created_time\":\"2024-01-01T00:00:00+0000\"}";
        }

        [Fact]
        public void FacebookConnectFromTheHudLogsInAndSocialFetchesFriendsAsksSendsAndClaimsLives()
        {
            // Each baseline lets later checks count only what this test adds. lives and sc are set
            // back in the finally block.
            int events = GameWorld.EventCount;
            int sent = FB.SentAppRequests.Count;
            int lives = PlayerStatus.GetCurrentLives();
            int sc = PlayerStatus.GetCurrentSC();
            // These FB.Test values set what the SDK hands the game: a successful login as "fb-me",
            // one friend, and one gift plus one ask addressed to this user.
            FB.TestLoginResult = new AccessToken("fb-token", "fb-me");
            FB.TestFriends.Add(new FacebookTestUser("fb-ann", "Ann", null));
            FB.TestAppRequests.Add(Request("req-gift", "send", "fb-ann", "fb-me"));
            FB.TestAppRequests.Add(Request("req-ask", "askfor", "fb-ann", "fb-me"));
            FacebookLivesInboxPopup inbox = null;
            string feedback = FacebookScreenFlow.FB_CONNECT_REWARD_FEEDBACK_POPUP_ID;
            try
            {
                // The map HUD's Facebook button, then the reward popup's connect button: the game logs in with Facebook
                // (game auth, tp_facebook_login, the logged user) and grants the reward.
                GameWorld.Press(HUDController.instance.GetInstantiatedElement("MapBottomHUD"), "FacebookConnectButton");
                GameWorld.WaitForPopup<FacebookConnectRewardPopup>(FacebookScreenFlow.FB_CONNECT_REWARD_POPUP_ID).connectButton.onClick.Invoke();
                // The test waits for both the feedback popup and the login event, because the
                // login and the reward finish over several frames. Waiting for only one could let
                // the assertions run early.
                GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup(feedback)?.IsShown == true && GameWorld.Events("tp_facebook_login", events).Any());
                Assert.Equal("fb-me", TalriDor.Login.LoggedUser.UserId);
                Assert.False(TalriDor.Auth.IsAnonymous());
                // The expected reward is read from remote config, so the test follows whatever
                // amount the config gives.
                Assert.Equal(sc + ValrorenEconomyRemoteConfig.GetFacebookConnectRewardRemoteConfig().scReward, PlayerStatus.GetCurrentSC());
                Assert.Contains(ValrorenEconomyRemoteConfig.GetFacebookConnectRewardRemoteConfig().scReward + " coins",
                    ScreenManager.instance.GetShownPopup(feedback).GetComponentInChildren<Text>().text);
                ScreenManager.instance.GetShownPopup(feedback).Hide();

                List<TPSocialUser> friends = null;
                TalriDor.Social.FetchFriends(list => friends = list);
                // No frames run between FetchFriends and this check, so the check relies on the
                // callback having run before FetchFriends returned.
                Assert.Equal(new[] { "fb-ann" }, friends.Select(f => f.Id));
                // The user property holds the number of friends in the app as a string: the single
                // friend gives "1".
                Assert.Equal("1", FirebaseAnalytics.UserProperties["fb_friends_in_app"]);

                FacebookScreenFlow.instance.ShowFacebookAskLivesPopup().askButton.onClick.Invoke();
                // Indexing at the baseline count picks the first request sent during this test,
                // which is the ask.
                var asked = FB.SentAppRequests[sent];
                Assert.Equal((OGActionType.ASKFOR, "lives"), (asked.ActionType, asked.Data));
                Assert.Equal(new[] { "fb-ann" }, asked.To);

                // Two lives are removed first, so the +1 from the claimed gift shows up in the
                // count.
                LivesManager.instance.IncreaseLives(-2, "test");
                int beforeClaim = PlayerStatus.GetCurrentLives();
                inbox = FacebookScreenFlow.instance.ShowFacebookLivesInboxPopup();
                // The inbox has one "send" request and one "askfor" request, so it shows a gift
                // count of "1" and a request count of "1".
                Assert.Equal(("1", "1"), (inbox.giftsCountText.text, inbox.requestsCountText.text));
                // Claim consumes the gift and send answers the ask. Both requests then leave
                // TestAppRequests, and the reply goes to the asker.
                inbox.claimButton.onClick.Invoke();
                inbox.sendButton.onClick.Invoke();
                Assert.Equal(beforeClaim + 1, PlayerStatus.GetCurrentLives());
                Assert.Empty(FB.TestAppRequests);
                var gift = FB.SentAppRequests.Last();
                Assert.Equal((OGActionType.SEND, "lives"), (gift.ActionType, gift.Data));
                Assert.Equal(new[] { "fb-ann" }, gift.To);

                // Each transaction carries the product, the sender and the recipient in their own fields.
                var transactions = GameWorld.Events("tp_facebook_transaction", events)
                    .Select(e => string.Join(" ", e["fb_transaction_type"], e["product_name"], e["fb_from_id"], e["fb_to_id"]));
                string life = FacebookConstants.LIVES_OBJECT_ID;
                Assert.Equal(new[]
                {
                    "ask " + life + " fb-me fb-ann", "claim " + life + " fb-ann fb-me",
                    "send " + life + " fb-me fb-ann", "accept " + life + " fb-ann fb-me"
                }, transactions);
            }
            finally
            {
                // inbox stays null when a failure happened before the inbox popup opened.
                if (inbox != null)
                {
                    inbox.HidePopUp();
                }
                FB.TestLoginResult = null;
                FB.TestFriends.Clear();
                FB.TestAppRequests.Clear();
                TalriDor.Login.Logout();
                // Unity's == null turns true once a shown popup is destroyed, so the loop waits
                // for both popups to close. It also waits for the social login to be gone and for
                // a non-empty game user id to be back.
                GameWorld.RunUntil(() => inbox == null && ScreenManager.instance.GetShownPopup(feedback) == null
                    && !TalriDor.Login.IsLoggedIntoSocial() && TalriDor.Auth.GetGameUserId() != "");
                Engine.RunFrames(2);
                // Adding the difference restores the starting count. For example, starting at 5
                // and ending at 4 gives IncreaseLives(1).
                LivesManager.instance.IncreaseLives(lives - PlayerStatus.GetCurrentLives(), "test");
                PlayerStatus.SetCurrentSC(sc, "test");
            }
        }

        [Fact]
        public void CloudSaveUploadsSyncsAndLetsTheGameResolveConflicts()
        {
            string bucket = FirebaseStorage.RootFolder;
            // Pointing storage at a new random folder leaves it empty, so exactly one save file is
            // expected after the upload.
            FirebaseStorage.RootFolder = Path.Combine(Application.persistentDataPath, "cloud-" + Path.GetRandomFileName());
            // The raw database bytes are kept and written back in finally, because the last sync
            // replaces the local game with another save.
            byte[] db = File.ReadAllBytes(TPDB.Instance.DBPath);
            int sc = PlayerStatus.GetCurrentSC();
            var cloud = TalriDor.CloudSave;
            bool enabled = cloud.ServicesAreEnabled;
            var encoder = new SaveFileEncoder();
            try
            {
                cloud.DisableServices();
                // With services disabled the upload rejects; once they are enabled it resolves.
                Assert.NotNull(Settle(cloud.Upload()));
                cloud.EnableServices();
                Assert.Null(Settle(cloud.Upload()));
                // Single fails if zero or several saves exist. The file name must end with the
                // game user id.
                string file = Directory.GetFiles(FirebaseStorage.RootFolder, "*.tpsave", SearchOption.AllDirectories).Single();
                Assert.EndsWith(TalriDor.Auth.GetGameUserId() + ".tpsave", file);
                SaveFile uploaded = encoder.Decode(File.ReadAllBytes(file));
                Assert.Contains(uploaded.Files, f => f.Path == "TPDB.db");

                // The cloud holds this device's save: the local game goes up again.
                Assert.Null(Settle(cloud.Sync()));
                // When the cloud holds this device's own save, Sync uploads again, and the stored
                // save gets a new SaveId.
                Assert.NotEqual(uploaded.Header.SaveId, encoder.Decode(File.ReadAllBytes(file)).Header.SaveId);

                // Another device's saves hold the wallet of the first upload; this device's goes on.
                byte[] savedDb = uploaded.Files.Single(f => f.Path == "TPDB.db").Content;
                // Builds an encoded save with the given id, timestamp and game fixture version,
                // copying the TP fixture version. Its database is the first upload's, whose wallet
                // holds sc.
                Func<string, DateTime, int, byte[]> otherDevice = (id, time, fixtures) => encoder.Encode(new SaveFile(
                    new SaveFileHeader { SaveId = id, UtcTimestamp = time, GameFixtureVersion = fixtures,
                        TPFixtureVersion = uploaded.Header.TPFixtureVersion },
                    new[] { new SaveFile.Entry("TPDB.db", true, savedDb) }));
                // Raising the local wallet by 100 tells the two outcomes apart: keeping the local
                // save leaves sc + 100, while taking the other save gives sc.
                PlayerStatus.SetCurrentSC(sc + 100, "test");

                // A save from a newer game is neither restored nor overwritten.
                File.WriteAllBytes(file, otherDevice("newer-game", DateTime.UtcNow.AddMinutes(5), uploaded.Header.GameFixtureVersion + 1));
                Assert.NotNull(Settle(cloud.Sync()));
                Assert.Equal("newer-game", encoder.Decode(File.ReadAllBytes(file)).Header.SaveId);

                // Another device's older save: the game keeps the local one, which goes up.
                File.WriteAllBytes(file, otherDevice("older", DateTime.UtcNow.AddMinutes(-60), uploaded.Header.GameFixtureVersion));
                Assert.Null(Settle(cloud.Sync()));
                Assert.NotEqual("older", encoder.Decode(File.ReadAllBytes(file)).Header.SaveId);
                Assert.Equal(sc + 100, PlayerStatus.GetCurrentSC());

                // Another device's save made after this device's last upload, before this sync: the game takes it,
                // and the app relaunches with it.
                DateTime lastUpload = encoder.Decode(File.ReadAllBytes(file)).Header.UtcTimestamp;
                // One tick after the last upload is the smallest step that makes the other save
                // newer than this device's last upload, so it is taken.
                File.WriteAllBytes(file, otherDevice("newer", lastUpload.AddTicks(1), uploaded.Header.GameFixtureVersion));
                Assert.Null(Settle(cloud.Sync()));
                // Taking the save relaunches the app, so the test waits for the first game scene
                // before reading the wallet.
                GameWorld.RunUntil(Scenes.FirstGameSceneIsActive, 3000);
                Assert.Equal(sc, PlayerStatus.GetCurrentSC());
                Assert.Equal("newer", encoder.Decode(File.ReadAllBytes(file)).Header.SaveId);
            }
            finally
            {
                // Services are switched off again only if they were off before the test. A run
                // that started enabled stays enabled.
                if (!enabled)
                {
                    cloud.DisableServices();
                }
                File.WriteAllBytes(TPDB.Instance.DBPath, db);
                PlayerStatus.SetCurrentSC(sc, "test");
                FirebaseStorage.RootFolder = bucket;
            }
        }

        static int PushRegistrations()
        {
            // Counts the register-token calls the game server has recorded so far.
            return GameServer.Requests.Count(r => r.Path == "/push/v2/user/me/register-token");
        }

        [Fact]
        public void PushRegistersTheTokenOncePerTokenAndGameUser()
        {
            var auth = TalriDor.Auth;
            string user = auth.GetGameUserId();
            string token = FirebaseMessaging.TestToken;
            string installation = PlayerPrefs.GetString("TPAuthInstallationId", string.Empty);
            // The server holds the token for the user and the game has taken its answer: no registration is in flight.
            Func<string, string, bool> registered = (gameUser, fcmToken) => GameServer.GetRegisteredPushToken(gameUser) == fcmToken
                && PlayerPrefs.GetString("TPPushNotificationLastSentToken", string.Empty) == fcmToken
                && PlayerPrefs.GetString("TPPushNotificationLastGameUserId", string.Empty) == gameUser;
            GameWorld.RunUntil(() => registered(user, token));
            // Taken after the first registration has settled, so later counts show only new calls.
            int registrations = PushRegistrations();
            try
            {
                // A restart over the same prefs, the same token again and the same user again send nothing.
                ITPAppComponent restarted = TPPushNotificationsFactory.Create(auth);
                restarted.Initialize();
                Engine.RunFrames(2);
                restarted.Shutdown();
                FirebaseMessaging.SendTestToken(token);
                Assert.Null(Settle(auth.LoginWithInstallation()));
                Engine.RunFrames(10);
                Assert.Equal(registrations, PushRegistrations());

                // A new token causes one registration.
                FirebaseMessaging.SendTestToken("refreshed-token");
                GameWorld.RunUntil(() => registered(user, "refreshed-token"));

                // A new installation id logs in as a different game user, which causes the second
                // registration. That makes registrations + 2.
                PlayerPrefs.SetString("TPAuthInstallationId", "push-test-installation");
                Assert.Null(Settle(auth.LoginWithInstallation()));
                string otherUser = auth.GetGameUserId();
                Assert.NotEqual(user, otherUser);
                GameWorld.RunUntil(() => registered(otherUser, "refreshed-token"));
                Engine.RunFrames(10);
                Assert.Equal(registrations + 2, PushRegistrations());
            }
            finally
            {
                // The token back, then the user, one registration at a time: two in flight reach the
                // server in either order, and the last one to arrive stays registered.
                string currentUser = auth.GetGameUserId();
                FirebaseMessaging.SendTestToken(token);
                GameWorld.RunUntil(() => registered(currentUser, token));
                PlayerPrefs.SetString("TPAuthInstallationId", installation);
                // The result is ignored so the restore goes on even if this login fails. The wait
                // after it checks that the original user and token are registered.
                Settle(auth.LoginWithInstallation());
                GameWorld.RunUntil(() => registered(user, token));
            }
        }

        /// <summary>Downloads one DLC through the game's downloader; returns its bundle (null when it failed).</summary>
        static AssetBundle Download(string dlcName)
        {
            // A new downloader is made for each call. Completion and failure both end the wait,
            // and only a delivered bundle is stored, so a failure returns null.
            var downloader = new DLCDownloader();
            AssetBundle bundle = null;
            bool done = false;
            downloader.EnqueueRequest(dlcName, string.Empty, true, (b, status, request) => bundle = b);
            downloader.OnCompleteDownload += () => done = true;
            downloader.OnFailedDownload += () => done = true;
            downloader.StartRequests();
            GameWorld.RunUntil(() => done);
            return bundle;
        }

        [Fact]
        public void DlcComesFromTheServerIsCachedAndAMissingOneIsReported()
        {
            string serverFolder = GameServer.DlcFolder;
            // The game server serves DLC from a new random folder. The metadata sits at its root,
            // and the bundle bytes sit under "bundles" at the path the metadata's Url ends with.
            GameServer.DlcFolder = Path.Combine(Application.persistentDataPath, "dlc-" + Path.GetRandomFileName());
            string metadata = Path.Combine(GameServer.DlcFolder, "testpack.json");
            Directory.CreateDirectory(Path.Combine(GameServer.DlcFolder, "bundles"));
            File.WriteAllText(metadata, "{\"Url\":\"https://server.example/dlc/v1/bundles/testpack.bundle\",\"ContentId\":\"0123456789abcdef0123456789abcdef\"}");
            File.WriteAllBytes(Path.Combine(GameServer.DlcFolder, "bundles", "testpack.bundle"), new byte[] { 1, 2, 3 });
            int events = FirebaseAnalytics.LoggedEvents.Count;
            try
            {
                Assert.Equal("testpack", Download("testpack").name);
                // The cast reaches FetchFromCache. The cached metadata must carry the Url the
                // server returned.
                var cached = ((FendaDex.DLC.DLCManager)TalriDor.DLC).FetchFromCache("testpack", string.Empty);
                Assert.Equal("https://server.example/dlc/v1/bundles/testpack.bundle", cached.Url);

                // The server no longer has the metadata: the cached copy leads to the bundle.
                File.Delete(metadata);
                Assert.Equal("testpack", Download("testpack").name);

                Assert.Null(Download("nosuchpack"));
                var error = GameWorld.Events("tp_dlc_content_error", events).Single();
                Assert.Equal("nosuchpack", error["dlc_name"]);
                // A pack with no metadata logs a metadata download with error code "404" and one
                // content error event.
                Assert.Contains(GameWorld.Events("tp_dlc_metadata_download", events), e => (string)e["dlc_name"] == "nosuchpack" && (string)e["error_code"] == "404");
                // Two content downloads are counted, one for each successful testpack download,
                // including the one that used the cached metadata.
                Assert.Equal(2, GameWorld.Events("tp_dlc_content_download", events).Count(e => (string)e["dlc_name"] == "testpack"));
            }
            finally
            {
                bool deleted = false;
                // Clearing the cache finishes asynchronously, so the test waits for the callback
                // before restoring the server folder.
                TalriDor.DLC.DeleteFromCache("testpack", () => deleted = true);
                GameWorld.RunUntil(() => deleted);
                GameServer.DlcFolder = serverFolder;
            }
        }

        static AudioSource SourceOf(TPAudioHandle handle)
        {
            // Matches the playing source whose clip name equals the handle's name. Single throws
            // on zero or several matches, so only one copy may be playing.
            return UnityEngine.Object.FindObjectsOfType<TPAudioPlayer>().Select(p => p.AudioSource)
                .Single(s => s.isPlaying && s.clip != null && s.clip.name == handle.Name);
        }

        [Fact]
        public void AudioPlaysStopsAndMutesByThePlayersMuteSettings()
        {
            var audio = TalriDor.Audio;
            var muteSettings = PlayerStatus.GetMuteStatus();
            try
            {
                PlayerStatus.SetMuteStatus(0);
                var sfx = audio.PlaySound("sfx_lives_refill");
                // The source is captured while playing, because SourceOf cannot find a source once
                // it has stopped.
                var source = SourceOf(sfx);
                Assert.True(sfx.IsPlaying() && audio.IsSoundPlaying("sfx_lives_refill"));
                audio.StopSound(sfx);
                Assert.False(audio.IsSoundPlaying("sfx_lives_refill") || source.isPlaying);

                // The map's music plays on; muting it leaves the sound effects on, and the other way round.
                var music = UnityEngine.Object.FindObjectsOfType<TPAudioPlayer>().Select(p => p.AudioSource)
                    .Single(s => s.isPlaying && s.clip.name == "mus_tropicalmatch3_map_loop");
                PlayerStatus.SetMuteStatus(MuteSettings.MuteBGM);
                // One frame lets the new mute setting reach the music that is already playing. The
                // newly played effect is checked after it starts.
                Engine.Frame();
                Assert.Equal((true, false), (music.mute, SourceOf(audio.PlaySound("sfx_lives_refill")).mute));
                PlayerStatus.SetMuteStatus(MuteSettings.MuteSFX);
                Engine.Frame();
                Assert.Equal((false, true), (music.mute, SourceOf(audio.PlaySound("sfx_task_done_map_transform")).mute));
                // A new provider reads the stored setting, so under MuteSFX it reports sound
                // effects as disabled.
                Assert.False(new Valroren.ValrorenPlayerAudioConfigProvider().IsSoundFXEnabled);
            }
            finally
            {
                PlayerStatus.SetMuteStatus(muteSettings);
                // The effects played during the mute checks were never stopped, so both names are
                // stopped here.
                audio.StopAllSounds("sfx_lives_refill");
                audio.StopAllSounds("sfx_task_done_map_transform");
            }
        }

        [Fact]
        public void RatingPromptShowsAfterARatingStageUntilThePlayerSaysNever()
        {
            int events = FirebaseAnalytics.LoggedEvents.Count;
            // Defaults to 1 when no stage is stored. The value read is written back in finally.
            int stage = PlayerPrefs.GetInt(PlayerStatus.STAGE_INDEX_KEY, 1);
            bool won = PlayerStatus.instance.wonMatch3Stage;
            // Back on the map after winning the first rating stage.
            PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, Match3Constants.ratingStages[0] + 1);
            PlayerStatus.instance.wonMatch3Stage = true;
            // Asks for the rating prompt, runs 30 frames for it to appear, and returns the shown
            // popup, or null when none appeared.
            System.Func<RatingPopup> ask = () =>
            {
                MapScreenFlowController.instance.ShowRating();
                Engine.RunFrames(30);
                return ScreenManager.instance.GetShownPopup<RatingPopup>("ratingPopup");
            };
            try
            {
                var prompt = ask();
                prompt.laterButton.onClick.Invoke();
                // Unity's == null turns true once the popup is destroyed, so the next ask starts
                // with no prompt on screen.
                GameWorld.RunUntil(() => prompt == null);
                prompt = ask();
                prompt.neverButton.onClick.Invoke();
                GameWorld.RunUntil(() => prompt == null);
                // After "never" no prompt appears. A newly built rating component also reports
                // rating disabled, so the choice is kept outside this one instance.
                Assert.Null(ask());
                Assert.True(FendaDex.App.RatingFactory.Create(new FendaDex.App.AppAnalytics(SyriVik.Instance)).IsRatingDisable());
                Assert.Equal(new[] { "later", "never" }, GameWorld.Events("tp_rating", events).Select(e => e["rating"]));
            }
            finally
            {
                // Clearing the rating history undoes the "never" choice for later tests.
                TalriDor.Rating.ClearUserRatingHistory();
                PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, stage);
                PlayerStatus.instance.wonMatch3Stage = won;
            }
        }
    }
}
