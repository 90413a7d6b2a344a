// Stand-in for the game's own server (WebUtils' placeholder hosts) and the receipt verifier: a plain local HTTP server on 127.0.0.1 answering what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine.Networking;

namespace GameServerStandIn
{
    /// <summary>
    /// One request the server got, kept for tests.
    /// </summary>
    public class GameServerRequest
    {
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public string Query { get; internal set; }
        public IReadOnlyDictionary<string, string> Headers { get; internal set; }
        public string Body { get; internal set; }
        public int StatusCode { get; internal set; }

        public override string ToString()
        {
            return Method + " " + Path + (string.IsNullOrEmpty(Query) ? string.Empty : "?" + Query) + " -> " + StatusCode;
        }
    }

    /// <summary>
    /// Routes:
    ///   POST /auth/v3/users/actions/game-login      {installation_id} -> the installation's account
    ///   POST /auth/v3/users/actions/facebook/login  {facebook_token, facebook_user_id} -> the account
    ///        linked to that Facebook user, 404 when there is none
    ///   POST /auth/v3/users/actions/facebook/link   same body, header X-Fenbetor-Game-User-Id-Token ->
    ///        links the Facebook user to the token's account (401 bad token, 409 linked elsewhere)
    ///        An account answer: {game_user_id, server_user_id, id_token, cross_app_id_token, anonymous}.
    ///   POST /push/v2/user/me/register-token        header X-Fenbetor-Game-User-Id-Token, {firebase_token}
    ///   GET  /dlc/v1/dlcs/{name}/download?store=S   DlcFolder/{name}.json, else 404
    ///        (the game reads {"Url": bundle URL, "ContentId": hex Hash128} from it)
    ///   GET  /dlc/v1/bundles/{file}                 DlcFolder/bundles/{file}, else 404
    ///   GET  /ads-config/v1/configs?store=S         the text of AdsConfigPath (ads-config.json beside the server)
    ///   *    /iapverifier/...                       503 {valid:false, error}: receipts are never verified here
    /// Errors answer {title, detail}. Accounts and tokens live in memory while the server runs.
    /// </summary>
    public static class GameServer
    {
        /// <summary>
        /// The environment variable that tells the engine stand-in's UnityWebRequest where the
        /// game server's placeholder hosts go.
        /// </summary>
        public const string URL_ENVIRONMENT_VARIABLE = "GAME_SERVER_URL";

        public const string GAME_ID_TOKEN_HEADER = "X-Fenbetor-Game-User-Id-Token";

        private static readonly object sync = new object();
        private static readonly List<GameServerRequest> requests = new List<GameServerRequest>();
        private static readonly Dictionary<string, Account> accountsByInstallation = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> accountsByFacebookUser = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> accountsByIdToken = new Dictionary<string, Account>();
        private static readonly Dictionary<string, string> pushTokensByGameUser = new Dictionary<string, string>();

        private static HttpListener listener;

        private class Account
        {
            public string GameUserId;
            public string ServerUserId;
            public string FacebookUserId;
        }

        private class Answer
        {
            public int Status;
            public string ContentType = "application/json";
            public byte[] Body;
        }

        /// <summary>
        /// The base URL while running (e.g. http://127.0.0.1:50123), else null.
        /// </summary>
        public static string BaseUrl { get; private set; }

        /// <summary>
        /// The ads config file served as is; by default ads-config.json beside the server.
        /// </summary>
        public static string AdsConfigPath { get; set; } =
            System.IO.Path.Combine(AppContext.BaseDirectory, "GameServer", "ads-config.json");

        /// <summary>
        /// Where DLC metadata and bundles are looked for; by default a "dlc" folder beside the server.
        /// </summary>
        public static string DlcFolder { get; set; } =
            System.IO.Path.Combine(AppContext.BaseDirectory, "GameServer", "dlc");

        /// <summary>
        /// The requests got so far, oldest first.
        /// </summary>
        public static IReadOnlyList<GameServerRequest> Requests
        {
            get
            {
                lock (sync)
                {
                    return requests.ToList();
                }
            }
        }

        /// <summary>
        /// The push token last registered for a game user, or null.
        /// </summary>
        public static string GetRegisteredPushToken(string gameUserId)
        {
            lock (sync)
            {
                string token;
                return pushTokensByGameUser.TryGetValue(gameUserId, out token) ? token : null;
            }
        }

        /// <summary>
        /// Starts the server on a free port of 127.0.0.1 (once; later calls return the same URL) and
        /// points the game server's placeholder hosts and the receipt verifier at it (the
        /// UnityWebRequest stand-in's host overrides, and GAME_SERVER_URL). Returns the base URL.
        /// </summary>
        public static string Start()
        {
            lock (sync)
            {
                if (BaseUrl != null)
                {
                    return BaseUrl;
                }

                int port = GetFreePort();
                string baseUrl = "http://127.0.0.1:" + port;
                listener = new HttpListener();
                listener.Prefixes.Add(baseUrl + "/");
                listener.Start();

                new Thread(Serve) { IsBackground = true, Name = "GameServerStandIn" }.Start(listener);

                BaseUrl = baseUrl;
                Environment.SetEnvironmentVariable(URL_ENVIRONMENT_VARIABLE, baseUrl);
                UnityWebRequest.RedirectGameServer(baseUrl);
                return baseUrl;
            }
        }

        public static void Stop()
        {
            lock (sync)
            {
                if (listener == null)
                {
                    return;
                }

                listener.Close();
                listener = null;
                BaseUrl = null;
                Environment.SetEnvironmentVariable(URL_ENVIRONMENT_VARIABLE, null);
                foreach (string host in UnityWebRequest.GameServerHosts)
                {
                    UnityWebRequest.HostOverrides.Remove(host);
                }
            }
        }

        private static int GetFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Serve(object state)
        {
            var running = (HttpListener)state;
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = running.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception exception)
                {
                    try
                    {
                        Write(context.Response, Error(500, "Internal Server Error", exception.Message));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys)
            {
                headers[key] = request.Headers[key];
            }

            var recorded = new GameServerRequest
            {
                Method = request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Query = request.Url.Query.TrimStart('?'),
                Headers = headers,
                Body = body
            };

            Answer answer;
            lock (sync)
            {
                answer = Route(recorded);
                recorded.StatusCode = answer.Status;
                requests.Add(recorded);
            }

            Write(context.Response, answer);
        }

        private static void Write(HttpListenerResponse response, Answer answer)
        {
            response.StatusCode = answer.Status;
            response.ContentType = answer.ContentType;
            byte[] bytes = answer.Body ?? new byte[0];
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        #region Routes

        private static Answer Route(GameServerRequest request)
        {
            string path = request.Path.TrimEnd('/');
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (path.StartsWith("/iapverifier", StringComparison.Ordinal))
            {
                return Json(503, new Dictionary<string, object>
                {
                    { "valid", false },
                    { "error", "receipt verification is not available" }
                });
            }

            if (path.StartsWith("/auth/v3/users/actions/", StringComparison.Ordinal))
            {
                return request.Method == "POST" ? RouteAuth(path.Substring("/auth/v3/users/actions/".Length), request) : MethodNotAllowed();
            }

            if (path == "/push/v2/user/me/register-token")
            {
                return request.Method == "POST" ? RegisterPushToken(request) : MethodNotAllowed();
            }

            if (segments.Length == 5 && segments[0] == "dlc" && segments[1] == "v1" && segments[2] == "dlcs" && segments[4] == "download")
            {
                return request.Method == "GET" ? DlcMetadata(segments[3]) : MethodNotAllowed();
            }

            if (segments.Length == 4 && segments[0] == "dlc" && segments[1] == "v1" && segments[2] == "bundles")
            {
                return request.Method == "GET" ? DlcBundle(segments[3]) : MethodNotAllowed();
            }

            if (path == "/ads-config/v1/configs")
            {
                return request.Method == "GET" ? AdsConfig() : MethodNotAllowed();
            }

            return Error(404, "Not Found", "No such route: " + request.Path);
        }

        private static Answer RouteAuth(string action, GameServerRequest request)
        {
            JsonElement body;
            if (!TryParseObject(request.Body, out body))
            {
                return Error(400, "Bad Request", "The body must be a JSON object");
            }

            switch (action)
            {
                case "game-login":
                {
                    string installationId = GetString(body, "installation_id");
                    if (string.IsNullOrEmpty(installationId))
                    {
                        return Error(400, "Bad Request", "installation_id is missing");
                    }

                    Account account;
                    if (!accountsByInstallation.TryGetValue(installationId, out account))
                    {
                        account = new Account
                        {
                            GameUserId = "u-" + Hash("installation:" + installationId),
                            ServerUserId = "s-" + Hash("credential:" + installationId)
                        };
                        accountsByInstallation[installationId] = account;
                    }

                    return AccountAnswer(account);
                }
                case "facebook/login":
                {
                    string facebookUserId;
                    Answer invalid = ReadFacebookCredentials(body, out facebookUserId);
                    if (invalid != null)
                    {
                        return invalid;
                    }

                    Account account;
                    if (!accountsByFacebookUser.TryGetValue(facebookUserId, out account))
                    {
                        return Error(404, "Not Found", "No game account is linked to this Facebook user");
                    }

                    return AccountAnswer(account);
                }
                case "facebook/link":
                {
                    Account account = GetAccountByIdToken(request);
                    if (account == null)
                    {
                        return Error(401, "Unauthorized", "A valid game user ID token is needed");
                    }

                    string facebookUserId;
                    Answer invalid = ReadFacebookCredentials(body, out facebookUserId);
                    if (invalid != null)
                    {
                        return invalid;
                    }

                    Account linked;
                    if (accountsByFacebookUser.TryGetValue(facebookUserId, out linked) && linked != account)
                    {
                        return Error(409, "Conflict", "This Facebook user is linked to another game account");
                    }

                    account.FacebookUserId = facebookUserId;
                    accountsByFacebookUser[facebookUserId] = account;
                    return AccountAnswer(account);
                }
                default:
                    return Error(404, "Not Found", "No such auth action: " + action);
            }
        }

        private static Answer ReadFacebookCredentials(JsonElement body, out string facebookUserId)
        {
            facebookUserId = GetString(body, "facebook_user_id");
            if (string.IsNullOrEmpty(facebookUserId))
            {
                return Error(400, "Bad Request", "facebook_user_id is missing");
            }

            if (string.IsNullOrEmpty(GetString(body, "facebook_token")))
            {
                return Error(401, "Unauthorized", "facebook_token is missing");
            }

            return null;
        }

        private static Answer AccountAnswer(Account account)
        {
            string idToken = "idt-" + Guid.NewGuid().ToString("N");
            accountsByIdToken[idToken] = account;
            bool linked = account.FacebookUserId != null;

            return Json(200, new Dictionary<string, object>
            {
                { "game_user_id", account.GameUserId },
                { "server_user_id", account.ServerUserId },
                { "id_token", idToken },
                { "cross_app_id_token", linked ? "cat-" + Guid.NewGuid().ToString("N") : string.Empty },
                { "anonymous", !linked }
            });
        }

        private static Answer RegisterPushToken(GameServerRequest request)
        {
            Account account = GetAccountByIdToken(request);
            if (account == null)
            {
                return Error(401, "Unauthorized", "A valid game user ID token is needed");
            }

            JsonElement body;
            string firebaseToken = TryParseObject(request.Body, out body) ? GetString(body, "firebase_token") : null;
            if (string.IsNullOrEmpty(firebaseToken))
            {
                return Error(400, "Bad Request", "firebase_token is missing");
            }

            pushTokensByGameUser[account.GameUserId] = firebaseToken;
            return Json(200, new Dictionary<string, object>());
        }

        private static Answer DlcMetadata(string dlcFileName)
        {
            string file = System.IO.Path.Combine(DlcFolder, dlcFileName + ".json");
            if (!IsPlainName(dlcFileName) || !File.Exists(file))
            {
                return Error(404, "Not Found", "No DLC named " + dlcFileName);
            }

            return new Answer { Status = 200, Body = File.ReadAllBytes(file) };
        }

        private static Answer DlcBundle(string fileName)
        {
            string file = System.IO.Path.Combine(DlcFolder, "bundles", fileName);
            if (!IsPlainName(fileName) || !File.Exists(file))
            {
                return Error(404, "Not Found", "No DLC bundle named " + fileName);
            }

            return new Answer { Status = 200, ContentType = "application/octet-stream", Body = File.ReadAllBytes(file) };
        }

        private static Answer AdsConfig()
        {
            if (string.IsNullOrEmpty(AdsConfigPath) || !File.Exists(AdsConfigPath))
            {
                return Error(404, "Not Found", "No ads config");
            }

            return new Answer { Status = 200, Body = File.ReadAllBytes(AdsConfigPath) };
        }

        #endregion

        #region Helpers

        private static Account GetAccountByIdToken(GameServerRequest request)
        {
            string idToken;
            Account account;
            if (request.Headers.TryGetValue(GAME_ID_TOKEN_HEADER, out idToken)
                && idToken != null && accountsByIdToken.TryGetValue(idToken, out account))
            {
                return account;
            }

            return null;
        }

        private static bool TryParseObject(string text, out JsonElement element)
        {
            element = default(JsonElement);
            try
            {
                using (JsonDocument document = JsonDocument.Parse(string.IsNullOrEmpty(text) ? "{}" : text))
                {
                    element = document.RootElement.Clone();
                }
            }
            catch (JsonException)
            {
                return false;
            }

            return element.ValueKind == JsonValueKind.Object;
        }

        private static string GetString(JsonElement element, string name)
        {
            JsonElement value;
            return element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String
                ? value.GetString()
                : null;
        }

        private static bool IsPlainName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(new[] { '/', '\\' }) < 0 && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }

        private static string Hash(string text)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }

        private static Answer Json(int status, object content)
        {
            return new Answer { Status = status, Body = JsonSerializer.SerializeToUtf8Bytes(content) };
        }

        private static Answer Error(int status, string title, string detail)
        {
            return Json(status, new Dictionary<string, object> { { "title", title }, { "detail", detail } });
        }

        private static Answer MethodNotAllowed()
        {
            return Error(405, "Method Not Allowed", "This route does not take that method");
        }

        #endregion
    }
}
