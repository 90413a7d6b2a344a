using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using FendaDex;
using FendaDex.Social;
using Firebase.Analytics;
using Match3;
using UnityEngine;
using Valroren.ScreenFlow;
using Valroren.Social;
using Xunit;

namespace Tests
{
    // The framework services the game reaches through TalriDor: cloud save, social, push, DLC, rating and audio.
    public class ServicesMoreTests
    {
        public ServicesMoreTests()
        {
            GameWorld.Start();
        }

        static List<Dictionary<string, object>> EventsSince(int count, string name)
        {
            lock (FirebaseAnalytics.LoggedEvents)
            {
                return FirebaseAnalytics.LoggedEvents.Skip(count).Where(e => e.Key == name).Select(e => e.Value).ToList();
            }
        }

        static string Request(string id, string actionType, string from, string to)
        {
            return "{\"id\":\"" + id + "\",\"action_type\":\"" + actionType + "\",\"object\":{\"id\":\"" + FacebookConstants.LIVES_OBJECT_ID
                + "\",\"title\":\"Life\"},\"message\":\"m\",\"data\":\"lives\",\"from\":{\"id\":\"" + from + "\",\"name\":\"F\"},\"to\":{\"id\":\""
                + to + "\",\"name\":\"T\"},\"created_time\":\"2024-01-01T00:00:00+0000\"}";
        }

        [Fact]
        public void SocialFetchesFriendsAsksSendsAndClaimsLives()
        {
            int events = FirebaseAnalytics.LoggedEvents.Count;
            int sent = FB.SentAppRequests.Count;
            int lives = PlayerStatus.GetCurrentLives();
            FB.TestLoginResult = new AccessToken("fb-token", "fb-me");
            FB.TestFriends.Add(new FacebookTestUser("fb-ann", "Ann", null));
            FB.TestAppRequests.Add(Request("req-gift", "send", "fb-ann", "fb-me"));
            FB.TestAppRequests.Add(Request("req-ask", "askfor", "fb-ann", "fb-me"));
            try
            {
                bool? loggedIn = null;
                FacebookManager.instance.AddLogInListener(result => loggedIn = result.success);
                FacebookManager.instance.Login();
                Assert.True(loggedIn);

                List<TPSocialUser> friends = null;
                TalriDor.Social.FetchFriends(list => friends = list);
                Assert.Equal(new[] { "fb-ann" }, friends.Select(f => f.Id));
                Assert.Equal("1", FirebaseAnalytics.UserProperties["fb_friends_in_app"]);

                var ask = FacebookScreenFlow.instance.ShowFacebookAskLivesPopup();
                ask.askButton.onClick.Invoke();
                var asked = FB.SentAppRequests[sent];
                Assert.Equal((OGActionType.ASKFOR, "lives"), (asked.ActionType, asked.Data));
                Assert.Equal(new[] { "fb-ann" }, asked.To);

                LivesManager.instance.IncreaseLives(-2, "test");
                var inbox = FacebookScreenFlow.instance.ShowFacebookLivesInboxPopup();
                Engine.RunFrames(2);
                Assert.Equal(("1", "1"), (inbox.giftsCountText.text, inbox.requestsCountText.text));
                inbox.claimButton.onClick.Invoke();
                inbox.sendButton.onClick.Invoke();
                Assert.Equal(lives - 1, PlayerStatus.GetCurrentLives());
                Assert.Empty(FB.TestAppRequests);
                var gift = FB.SentAppRequests.Last();
                Assert.Equal((OGActionType.SEND, "lives"), (gift.ActionType, gift.Data));
                Assert.Equal(new[] { "fb-ann" }, gift.To);

                var transactions = EventsSince(events, "tp_facebook_transaction")
                    .Select(e => string.Join(" ", e["fb_transaction_type"], e["product_name"], e["fb_from_id"], e["fb_to_id"]));
                string lifeId = FacebookConstants.LIVES_OBJECT_ID;
                Assert.Equal(new[]
                {
                    "ask " + lifeId + " fb-me fb-ann", "claim " + lifeId + " fb-ann fb-me",
                    "send " + lifeId + " fb-me fb-ann", "accept " + lifeId + " fb-ann fb-me"
                }, transactions);
            }
            finally
            {
                FB.TestLoginResult = null;
                FB.TestFriends.Clear();
                FB.TestAppRequests.Clear();
                TalriDor.Social.Logout(null);
                Engine.RunFrames(2);
                LivesManager.instance.IncreaseLives(lives - PlayerStatus.GetCurrentLives(), "test");
            }
        }
    }
}
