/*
 * Logs the player into the game server's auth service and keeps the resulting session: the game
 * user id, server user id, game ID token, cross-app ID token and whether the account is linked to
 * Facebook. Initialize uses the stored Facebook credentials when both are present; otherwise, or
 * after a Facebook failure, it uses the installation id. Every accepted login answer goes through
 * ApplySession, which fills the session fields and raises LoggedIntoGameAuth. Installation logins
 * in flight share one pending promise, which GetGameIdToken also waits on. Both logouts clear the
 * session and the stored Facebook credentials, then log in again with the installation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RSG;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

namespace FendaDex.Auth
{
    /// <summary>
    /// Game auth against the game server's auth service. At Initialize it logs in with the stable
    /// installation id kept in PlayerPrefs, or with the Facebook credentials of the last Facebook
    /// login when there are some. It keeps the game user id and the ID tokens the server returns.
    /// A start without an answer from the server leaves it logged out; it still reports ready.
    /// </summary>
    internal class TPAuth : IAuthProvider, ITPAppComponent
    {
        /// <summary>
        /// These are PlayerPrefs keys. The installation id survives restarts and is replaced only
        /// when a Facebook-linked account logs out. The Facebook pair is written after a successful
        /// Facebook login and cleared on logout.
        /// </summary>
        private const string INSTALLATION_ID_KEY = "TPAuthInstallationId";
        private const string FACEBOOK_TOKEN_KEY = "TPAuthFacebookToken";
        private const string FACEBOOK_USER_ID_KEY = "TPAuthFacebookUserId";

        /// <summary>
        /// Post adds this header only when it is given a token, and in this class only LinkFacebook
        /// passes one.
        /// </summary>
        private const string GAME_ID_TOKEN_HEADER = "X-Fenbetor-Game-User-Id-Token";
        private const int REQUEST_TIMEOUT_SECONDS = 10;
        /// <summary>
        /// Is 15 s: the 10 s request timeout plus a 5 s margin. After that, Initialized reports
        /// ready even if no login callback has arrived.
        /// </summary>
        private const double INITIALIZATION_TIMEOUT_SECONDS = REQUEST_TIMEOUT_SECONDS + 5;

        public event EventHandler LoggedIntoGameAuth;
        public event EventHandler LoggedOffFromGameAuth;

        private string gameUserId = string.Empty;
        private string serverUserId = string.Empty;
        private string gameIdToken = string.Empty;
        private string crossAppIdToken = string.Empty;
        private bool linkedToFacebook;

        /// <summary>
        /// Non-null only while an installation login request is out. The response handler clears it
        /// first thing, so a later call starts a new request.
        /// </summary>
        private Promise pendingInstallationLogin;

        private bool initializeCalled;
        /// <summary>
        /// Set when the start-up login chain ends, whether it ended logged in or fell through to a
        /// logged-out state.
        /// </summary>
        private bool initializationSettled;
        private DateTime initializationStartUtc;

        #region IAuthProvider

        public IPromise LoginWithInstallation()
        {
            // Overlapping calls (a logout's own re-login and the caller's) share one request.
            if (pendingInstallationLogin != null)
            {
                return pendingInstallationLogin;
            }

            var promise = new Promise();
            pendingInstallationLogin = promise;

            var body = new JSONClass { { "installation_id", new JSONData(GetInstallationId()) } };
            Post(TPAuthConsts.AUTH_SERVICE + TPAuthConsts.ACTION_LOGIN_GAME, body, null, response =>
            {
                // Cleared before resolving or rejecting, so handlers chained on the promise, such
                // as a retry, find no pending request and start a new one.
                pendingInstallationLogin = null;

                if (WebUtils.HasError(response))
                {
                    promise.Reject(RequestError("Installation login failed", response));
                    return;
                }

                // A successful HTTP answer still fails the login when it names no game user.
                if (!ApplySession(response.downloadHandler.text))
                {
                    promise.Reject(new Exception("Installation login failed: the server answer holds no user"));
                    return;
                }

                promise.Resolve();
            });

            return promise;
        }

        public IPromise LoginWithFacebook(string facebookToken, string facebookUserId)
        {
            // Rejects at once without a request. At start-up this cannot happen, because
            // Initialize only calls in with both values present.
            if (string.IsNullOrEmpty(facebookToken) || string.IsNullOrEmpty(facebookUserId))
            {
                return Promise.Rejected(new ArgumentException("Facebook login needs a token and a user id"));
            }

            var promise = new Promise();
            var body = new JSONClass
            {
                { "facebook_token", new JSONData(facebookToken) },
                { "facebook_user_id", new JSONData(facebookUserId) },
                { "installation_id", new JSONData(GetInstallationId()) }
            };

            Post(TPAuthConsts.AUTH_SERVICE + TPAuthConsts.ACTION_LOGIN_FACEBOOK, body, null, response =>
            {
                if (!WebUtils.HasError(response))
                {
                    FinishFacebookLogin(promise, response, facebookToken, facebookUserId);
                }
                else if (response.responseCode == 404 && !string.IsNullOrEmpty(gameIdToken))
                {
                    // No game account has this Facebook user yet: link it to the current account,
                    // so the progress made before the login stays with the player.
                    LinkFacebook(promise, body, facebookToken, facebookUserId);
                }
                else
                {
                    // Other errors reject with the status code and error text. So does a 404 while
                    // no game token is held, since there is no account to link to.
                    promise.Reject(RequestError("Facebook login failed", response));
                }
            });

            return promise;
        }

        public void LogoutGameUser()
        {
            LogoutAndLoginAnonymously(false);
        }

        public void LogoutCrossUser()
        {
            LogoutAndLoginAnonymously(true);
        }

        public bool IsAnonymous()
        {
            return !linkedToFacebook;
        }

        public string GetGameUserId()
        {
            return gameUserId ?? string.Empty;
        }

        public string GetServerUserId()
        {
            return serverUserId ?? string.Empty;
        }

        public void GetGameIdToken(ITPAuthResult callback, Providers providerId)
        {
            callback.ThrowIfNull("callback");

            // A login still on its way answers once it is done.
            if (string.IsNullOrEmpty(gameIdToken) && pendingInstallationLogin != null)
            {
                // Waits on the shared request. On success, AnswerGameIdToken checks the token
                // again; on failure, the callback gets the rejection message.
                pendingInstallationLogin
                    .Then(() => AnswerGameIdToken(callback, providerId))
                    .Catch(exception => callback(new TPAuthResult(false, null, exception.Message)))
                    .Done();
                return;
            }

            AnswerGameIdToken(callback, providerId);
        }

        public void GetCrossAppIdToken(ITPAuthResult callback, Providers providerId)
        {
            callback.ThrowIfNull("callback");

            // Only Facebook has a cross-app token, and it stays empty until a login answer carries
            // one.
            if (providerId != Providers.Facebook)
            {
                callback(new TPAuthResult(false, null, "No cross-app account for provider " + providerId));
            }
            else if (string.IsNullOrEmpty(crossAppIdToken))
            {
                callback(new TPAuthResult(false, null, "Not logged in with Facebook"));
            }
            else
            {
                callback(new TPAuthResult(true, crossAppIdToken, string.Empty));
            }
        }

        #endregion

        #region Requests

        private void LinkFacebook(Promise promise, JSONClass body, string facebookToken, string facebookUserId)
        {
            // Reuses the same login body and sends the current game ID token in the header. A
            // successful link answer is handled exactly like a login answer.
            Post(TPAuthConsts.AUTH_SERVICE + TPAuthConsts.ACTION_LINK_FACEBOOK, body, gameIdToken, response =>
            {
                if (WebUtils.HasError(response))
                {
                    promise.Reject(RequestError("Facebook link failed", response));
                    return;
                }

                FinishFacebookLogin(promise, response, facebookToken, facebookUserId);
            });
        }

        private void FinishFacebookLogin(Promise promise, UnityWebRequest response, string facebookToken,
            string facebookUserId)
        {
            if (!ApplySession(response.downloadHandler.text))
            {
                promise.Reject(new Exception("Facebook login failed: the server answer holds no user"));
                return;
            }

            // Kept so the next start logs in with Facebook again instead of the installation.
            PlayerPrefs.SetString(FACEBOOK_TOKEN_KEY, facebookToken);
            PlayerPrefs.SetString(FACEBOOK_USER_ID_KEY, facebookUserId);
            promise.Resolve();
        }

        private static void Post(string path, JSONClass body, string idToken, WebUtils.ResponseHandler handler)
        {
            // Copies the base headers so that adding the token header never changes
            // WebUtils.baseHeader.
            var headers = new Dictionary<string, string>(WebUtils.baseHeader);
            if (!string.IsNullOrEmpty(idToken))
            {
                headers[GAME_ID_TOKEN_HEADER] = idToken;
            }

            // The JSON body goes out as UTF-8 bytes. The build info's debug flag is passed
            // through, and every request times out after REQUEST_TIMEOUT_SECONDS.
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());
            WebUtils.PostRequestTPServer(path, data, headers, handler, TPBuildInfo.GetBuildInfo().debug,
                REQUEST_TIMEOUT_SECONDS);
        }

        private static Exception RequestError(string what, UnityWebRequest response)
        {
            // Gives messages such as "Facebook login failed: 500 <error>".
            return new Exception(string.Format("{0}: {1} {2}", what, response.responseCode, response.error));
        }

        #endregion

        #region Session

        /// <summary>
        /// Takes the account from a login answer:
        /// {"game_user_id", "server_user_id", "id_token", "cross_app_id_token", "anonymous"}.
        /// </summary>
        private bool ApplySession(string responseText)
        {
            // An empty body gives no session, and so does a body without a non-empty game_user_id.
            // In both cases the old session fields stay untouched.
            JSONNode json = string.IsNullOrEmpty(responseText) ? null : JSON.Parse(responseText);
            if (json == null || string.IsNullOrEmpty(json["game_user_id"].Value))
            {
                return false;
            }

            gameUserId = json["game_user_id"].Value;
            serverUserId = json["server_user_id"].Value;
            gameIdToken = json["id_token"].Value;
            crossAppIdToken = json["cross_app_id_token"].Value;
            // Linked is the opposite of the answer's anonymous flag, so IsAnonymous mirrors that
            // flag.
            linkedToFacebook = !json["anonymous"].AsBool;

            this.Log("Logged into game auth as {0} (anonymous: {1})", gameUserId, !linkedToFacebook);
            if (LoggedIntoGameAuth != null)
            {
                LoggedIntoGameAuth(this, EventArgs.Empty);
            }

            return true;
        }

        /// <summary>
        /// Both logouts end the game session and sign in again with the installation. Leaving a
        /// Facebook-linked account gives the installation a new id, so the new account is a fresh
        /// anonymous one; an anonymous player gets the same account back.
        /// </summary>
        private void LogoutAndLoginAnonymously(bool crossUser)
        {
            // Read before the fields are cleared, so LoggedOffFromGameAuth fires only when there
            // was a session to leave.
            bool wasLoggedIn = !string.IsNullOrEmpty(gameUserId);

            if (linkedToFacebook)
            {
                // Must come before linkedToFacebook is reset below, since that flag decides
                // whether the id is replaced.
                PlayerPrefs.SetString(INSTALLATION_ID_KEY, NewInstallationId());
            }

            gameUserId = string.Empty;
            serverUserId = string.Empty;
            gameIdToken = string.Empty;
            linkedToFacebook = false;
            PlayerPrefs.SetString(FACEBOOK_TOKEN_KEY, string.Empty);
            PlayerPrefs.SetString(FACEBOOK_USER_ID_KEY, string.Empty);
            // A game-only logout keeps the cross-app token, but the re-login's answer overwrites
            // it in ApplySession.
            if (crossUser)
            {
                crossAppIdToken = string.Empty;
            }

            if (wasLoggedIn && LoggedOffFromGameAuth != null)
            {
                LoggedOffFromGameAuth(this, EventArgs.Empty);
            }

            // The promise is not returned to the caller, so a failed re-login is only logged and
            // leaves the player logged out.
            LoginWithInstallation()
                .Catch(exception => this.LogError("Anonymous login after logout failed: {0}", exception.Message))
                .Done();
        }

        private void AnswerGameIdToken(ITPAuthResult callback, Providers providerId)
        {
            // Checks run in this order: no token fails first, then a Facebook request against an
            // anonymous account. Otherwise the token is returned for any provider.
            if (string.IsNullOrEmpty(gameIdToken))
            {
                callback(new TPAuthResult(false, null, "Not logged into the game auth"));
            }
            else if (providerId == Providers.Facebook && !linkedToFacebook)
            {
                callback(new TPAuthResult(false, null, "The game account is not linked with Facebook"));
            }
            else
            {
                callback(new TPAuthResult(true, gameIdToken, string.Empty));
            }
        }

        private static string GetInstallationId()
        {
            // Created and saved on first use, so every later request and restart sends the same id
            // until a linked logout replaces it.
            string installationId = PlayerPrefs.GetString(INSTALLATION_ID_KEY, string.Empty);
            if (string.IsNullOrEmpty(installationId))
            {
                installationId = NewInstallationId();
                PlayerPrefs.SetString(INSTALLATION_ID_KEY, installationId);
            }

            return installationId;
        }

        private static string NewInstallationId()
        {
            // The "N" format gives 32 hex digits without hyphens.
            return Guid.NewGuid().ToString("N");
        }

        #endregion

        #region ITPAppComponent

        void ITPAppComponent.Initialize()
        {
            initializeCalled = true;
            initializationStartUtc = DateTime.UtcNow;

            string facebookToken = PlayerPrefs.GetString(FACEBOOK_TOKEN_KEY, string.Empty);
            string facebookUserId = PlayerPrefs.GetString(FACEBOOK_USER_ID_KEY, string.Empty);

            // Both stored values must be non-empty. Logout writes empty strings, so a logged-out
            // player starts with the installation.
            if (!string.IsNullOrEmpty(facebookToken) && !string.IsNullOrEmpty(facebookUserId))
            {
                LoginWithFacebook(facebookToken, facebookUserId)
                    .Then(() => { initializationSettled = true; })
                    .Catch(exception =>
                    {
                        // A failed Facebook start does not settle initialization; the installation
                        // login that follows settles it.
                        this.LogWarning("Facebook login at start failed, using the installation: {0}", exception.Message);
                        LoginAtStartWithInstallation();
                    })
                    .Done();
            }
            else
            {
                LoginAtStartWithInstallation();
            }
        }

        private void LoginAtStartWithInstallation()
        {
            LoginWithInstallation()
                .Then(() => { initializationSettled = true; })
                .Catch(exception =>
                {
                    this.LogWarning("Not logged into the game auth: {0}", exception.Message);
                    // A failure still settles initialization, so start-up continues with no game
                    // session.
                    initializationSettled = true;
                })
                .Done();
        }

        void ITPAppComponent.Shutdown() { }
        void ITPAppComponent.NotifyAppPause() { }
        void ITPAppComponent.NotifyAppResume() { }
        void ITPAppComponent.NotifyGotFocus() { }
        void ITPAppComponent.NotifyLostFocus() { }
        void ITPAppComponent.ForcePersist() { }

        /// <summary>
        /// Ready once the start login has settled either way, or after the request timeout when
        /// no answer ever comes.
        /// </summary>
        bool ITPAppComponent.Initialized()
        {
            // If no callback ever arrives, this returns false until 15 s after Initialize and true
            // from then on. Before Initialize is called it stays false.
            return initializationSettled
                || (initializeCalled
                    && (DateTime.UtcNow - initializationStartUtc).TotalSeconds > INITIALIZATION_TIMEOUT_SECONDS);
        }

        #endregion
    }
}
