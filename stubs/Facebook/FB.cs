// Stand-in for the Facebook SDK (Facebook.Unity.FB): init, login, Graph API and app requests answered in memory.
// Test hooks: TestLoginResult (the user a login answers with; null = the player cancels), TestUserName,
// TestFriends, TestAppRequests (the Graph data), SentAppRequests (what the game sent).
// Callbacks are answered synchronously on the caller's (main) thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
    public static class FB
    {
        static int nextRequestId = 1;

        /// <summary>Test hook: the token a login answers with; null (the default) answers a cancelled login.</summary>
        public static AccessToken TestLoginResult;

        /// <summary>Test hook: the name the Graph API gives the logged-in user.</summary>
        public static string TestUserName = "Test User";

        /// <summary>Test hook: the logged-in user's friends who use the app (empty by default).</summary>
        public static readonly List<FacebookTestUser> TestFriends = new List<FacebookTestUser>();

        /// <summary>Test hook: pending app requests of the logged-in user, each a Graph JSON object
        /// (id, action_type, object{id,title}, message, data, from, to, created_time); DELETE removes them by id.</summary>
        public static readonly List<string> TestAppRequests = new List<string>();

        /// <summary>Test hook: every app request the game sent successfully.</summary>
        public static readonly List<FacebookSentRequest> SentAppRequests = new List<FacebookSentRequest>();

        /// <summary>
        /// This stub gives a fixed id. The SDK returns the app id set in the Facebook settings.
        /// </summary>
        public static string AppId => "000000000000000";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// In this stub, onHideUnity and authResponse are ignored.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub. The SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored in this stub: the token is granted whatever is asked for.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized)
            {
                Answer(callback, FacebookResult.Failed("FB.Init() has not been called"));
                return;
            }
            if (TestLoginResult == null)
            {
                Answer(callback, FacebookResult.Cancel());
                return;
            }
            AccessToken.CurrentAccessToken = TestLoginResult;
            var raw = new JsonObject { ["user_id"] = TestLoginResult.UserId, ["access_token"] = TestLoginResult.TokenString };
            Answer(callback, new FacebookResult(raw.ToJsonString()) { AccessToken = TestLoginResult });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// In this stub, formData is ignored and no POST is possible.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Answer(callback, Graph(query, method));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, SendRequest(actionType, to == null ? new List<string>() : to.ToList(), data));
        }

        /// <summary>
        /// In this stub, filters, message, title and objectId are ignored and no dialog is shown.
        /// </summary>
        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The friend picker offers the test friends; the "player" picks them all (none to pick: cancelled).
            var excluded = excludeIds == null ? new List<string>() : excludeIds.ToList();
            var picked = TestFriends.Select(f => f.Id).Where(id => !excluded.Contains(id)).Take(maxRecipients ?? int.MaxValue).ToList();
            Answer(callback, picked.Count == 0 && IsLoggedIn ? FacebookResult.Cancel() : SendRequest(actionType, picked, data));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Answer(callback, IsLoggedIn ? new FacebookResult("{\"didComplete\":true}") : FacebookResult.Failed("Not logged in"));
            }
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            callback?.Invoke(result);
        }

        static FacebookResult SendRequest(OGActionType actionType, List<string> to, string data)
        {
            if (!IsLoggedIn)
            {
                return FacebookResult.Failed("Not logged in");
            }
            var requestId = "test-request-" + nextRequestId++;
            SentAppRequests.Add(new FacebookSentRequest(actionType, to, data));
            var raw = new JsonObject { ["request"] = requestId, ["to"] = string.Join(",", to) };
            return new FacebookResult(raw.ToJsonString()) { RequestID = requestId, To = to };
        }

        /// <summary>
        /// Only a few queries are answered here: the me node or the user's id, a test friend's id,
        /// the friends and apprequests fields, and DELETE of request ids. Any other query fails,
        /// where the Graph API would answer it.
        /// </summary>
        static FacebookResult Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn)
            {
                return FacebookResult.Failed("An active access token must be used to query information about the current user.");
            }
            var me = AccessToken.CurrentAccessToken.UserId;
            var parts = (query ?? string.Empty).Split(new[] { '?' }, 2);
            var node = parts[0].Trim('/');
            var parameters = parts.Length > 1 ? parts[1] : string.Empty;
            if (method == HttpMethod.DELETE)
            {
                var ids = node.Length > 0
                    ? new List<string> { node }
                    : JsonNode.Parse(parameters.Substring("ids=".Length)).AsArray().Select(n => (string)n).ToList();
                var answer = new JsonObject();
                foreach (var id in ids)
                {
                    TestAppRequests.RemoveAll(r => (string)JsonNode.Parse(r)["id"] == id);
                    answer[id] = true;
                }
                return new FacebookResult(node.Length > 0 ? "{\"success\":true}" : answer.ToJsonString());
            }
            var fields = parameters.StartsWith("fields=") ? parameters.Substring("fields=".Length) : string.Empty;
            if (fields.StartsWith("friends"))
            {
                var friends = new JsonArray(TestFriends.Select(f => (JsonNode)f.ToJson()).ToArray());
                return new FacebookResult(new JsonObject { ["friends"] = new JsonObject { ["data"] = friends }, ["id"] = me }.ToJsonString());
            }
            if (fields.StartsWith("apprequests"))
            {
                var requests = new JsonArray(TestAppRequests.Select(r => JsonNode.Parse(r)).ToArray());
                return new FacebookResult(new JsonObject { ["apprequests"] = new JsonObject { ["data"] = requests }, ["id"] = me }.ToJsonString());
            }
            if (node == "me" || node == me)
            {
                return new FacebookResult(new FacebookTestUser(me, TestUserName, null).ToJson().ToJsonString());
            }
            var friend = TestFriends.FirstOrDefault(f => f.Id == node);
            return friend != null ? new FacebookResult(friend.ToJson().ToJsonString()) : FacebookResult.Failed("Unsupported get request: " + query);
        }
    }

    /// <summary>Test data: a Facebook user as the Graph API describes it.</summary>
    public class FacebookTestUser
    {
        public FacebookTestUser(string id, string name, string pictureUrl)
        {
            Id = id;
            Name = name;
            PictureUrl = pictureUrl ?? "https://graph.facebook.invalid/" + id + "/picture";
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string PictureUrl { get; private set; }

        internal JsonObject ToJson()
        {
            return new JsonObject
            {
                ["id"] = Id,
                ["name"] = Name,
                ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = PictureUrl } }
            };
        }
    }

    /// <summary>Test record: an app request the game sent.</summary>
    public class FacebookSentRequest
    {
        public FacebookSentRequest(OGActionType actionType, List<string> to, string data)
        {
            ActionType = actionType;
            To = to;
            Data = data;
        }

        public OGActionType ActionType { get; private set; }
        public List<string> To { get; private set; }
        public string Data { get; private set; }
    }

    class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public FacebookResult(string rawResult)
        {
            RawResult = rawResult;
        }

        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        public static FacebookResult Cancel()
        {
            return new FacebookResult("{\"cancelled\":true}") { Cancelled = true };
        }

        public static FacebookResult Failed(string error)
        {
            return new FacebookResult("{\"error\":\"" + error.Replace("\"", "'") + "\"}") { Error = error };
        }
    }
}
