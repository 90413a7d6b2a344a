/*
 * Registers the device's push token with the game server for the logged-in game user. New tokens
 * from the provider, and login or logoff events from the auth provider, all lead to one send
 * check. That check skips the send when there is no user id, or when the user is unchanged and the
 * token was already sent or is in flight. Sending gets an ID token, posts the push token as JSON,
 * and on success records the token and user and writes all four values to PlayerPrefs. Initialize
 * restores those four values and attaches the handlers, so it must run before any events are
 * expected.
 */
using System.Collections.Generic;

using FendaDex.Auth;

using UnityEngine;
using SimpleJSON;


namespace FendaDex.PushNotifications
{
    using UnityEngine.Networking;

    internal class TPPushNotifications : ITPAppComponent
    {
        private readonly IAuthProvider authProvider;

        /// <summary>
        /// PlayerPrefs keys for the four string fields below. Initialize reads them, and
        /// PersistsFCMTokenValues writes them together.
        /// </summary>
        private const string CURRENT_TOKEN = "TPPushNotificationCurrentToken";
        private const string TOKEN_BEING_SENT = "TPPushNotificationTokenBeingSent";
        private const string LAST_SENT_TOKEN = "TPPushNotificationLastSentToken";
        private const string LAST_GAME_USER_ID = "TPPushNotificationLastGameUserId";

        private readonly IPushNotificationsProvider notificationProvider;
        private readonly string className;

        /// <summary>
        /// Latest token from the provider. It is read again when the request is built and when the
        /// response arrives, not copied at the start.
        /// </summary>
        private string currentToken;
        /// <summary>
        /// Set when a send starts and cleared only after the server confirms it.
        /// </summary>
        private string tokenBeingSent;
        /// <summary>
        /// Together with lastGameUserId, this is the last token and user pair the server accepted.
        /// </summary>
        private string lastSentToken;
        private string lastGameUserId;

        public TPPushNotifications(IPushNotificationsProvider notificationProvider, IAuthProvider authProvider)
        {
            notificationProvider.ThrowIfNull("notificationProvider");
            authProvider.ThrowIfNull("authProvider");

            className = GetType().Name;
            this.notificationProvider = notificationProvider;
            this.authProvider = authProvider;
        }

        private void SendCurrentTokenToPushServer()
        {
            string currentGameUserId = authProvider.GetGameUserId();

            if (string.IsNullOrEmpty(currentGameUserId))
            {
                return;
            }

            // The duplicate check applies only when the user is unchanged. If lastGameUserId is A
            // and the current id is B, the token is sent even if it equals lastSentToken.
            if (string.Equals(lastGameUserId, currentGameUserId))
            {
                FenleLix.Log(string.Format("[{0}] Registering notification token.", className));

                if (currentToken == lastSentToken || currentToken == tokenBeingSent)
                {
                    FenleLix.Log(string.Format("[{0}] FCM token already registered.", className));
                    return;
                }
            }

            // Marking the token first means a second trigger during the request sees it as in
            // flight and returns.
            tokenBeingSent = currentToken;
            RegisterTokenRequest(response =>
            {
                if (WebUtils.HasError(response))
                {
                    // The error body is parsed as JSON only to log its title and detail. No field
                    // changes, so the last confirmed pair stays as it was.
                    var responseParams = JSON.Parse(response.downloadHandler.text);
                    var debugError = "[{0}] Error in request.\nStatus: {1}\nTitle: {2}\nDetail: {3}"
                        .Replace("\n", System.Environment.NewLine);
                    FenleLix.Log(string.Format(debugError, className, response.responseCode, responseParams["title"], responseParams["detail"]));
                    return;
                }

                FenleLix.Log(string.Format("[{0}] Register token successful.", className));
                // currentGameUserId is the value captured when this send started, but currentToken
                // is read now, when the response arrives.
                lastGameUserId = currentGameUserId;
                lastSentToken = currentToken;
                tokenBeingSent = null;

                PersistsFCMTokenValues();
            });
        }

        private void PersistsFCMTokenValues()
        {
            PlayerPrefs.SetString(CURRENT_TOKEN, currentToken);
            PlayerPrefs.SetString(TOKEN_BEING_SENT, tokenBeingSent);
            PlayerPrefs.SetString(LAST_SENT_TOKEN, lastSentToken);
            PlayerPrefs.SetString(LAST_GAME_USER_ID, lastGameUserId);
        }

        /// <summary>
        /// A new token always goes through the same user and duplicate checks as a login event.
        /// </summary>
        private void OnTokenReceived(string token)
        {
            currentToken = token;
            FenleLix.Log(string.Format("[{0}] FCM token: {1}", className, token));
            SendCurrentTokenToPushServer();
        }

        private void RegisterTokenRequest(WebUtils.ResponseHandler responseHandler)
        {
            FenleLix.Log(string.Format("[{0}] Registering FCM token in Push Server.", className));

            // The POST goes out only after the ID token request succeeds. If it fails, the error
            // is logged and the response handler is never called.
            authProvider.GetGameIdToken(authResult =>
            {
                if (authResult.Success)
                {
                    string path = @"/push/v2/user/me/register-token";

                    // The base headers are copied, so adding the user ID token header leaves the
                    // shared dictionary unchanged.
                    Dictionary<string, string> headers = new Dictionary<string, string>(WebUtils.baseHeader);
                    headers.Add("X-Fenbetor-Game-User-Id-Token", authResult.Token);
                    // The body sent is {"firebase_token": currentToken}.
                    JSONClass response = new JSONClass { { "firebase_token", new JSONData(currentToken) } };

                    byte[] data = System.Text.Encoding.UTF8.GetBytes(response.ToString());

                    WebUtils.PostRequestTPServer(path, data, headers, responseHandler, TPBuildInfo.GetBuildInfo().debug, 30);
                }
                else
                {
                    FenleLix.LogError(
                        string.Format("[{0}] Error to get auth user token: {1}", className, authResult.Message));
                }
            }, Providers.Firebase);
        }

        /// <summary>
        /// Login and logoff share this handler. A send happens only if GetGameUserId then returns a
        /// non-empty id.
        /// </summary>
        private void OnGameUserIdChanged(object sender, System.EventArgs args)
        {
            SendCurrentTokenToPushServer();
        }

        void ITPAppComponent.Initialize()
        {
            // Missing keys default to an empty string, so first-run comparisons are made against
            // an empty string, not null.
            currentToken = PlayerPrefs.GetString(CURRENT_TOKEN, string.Empty);
            tokenBeingSent = PlayerPrefs.GetString(TOKEN_BEING_SENT, string.Empty);
            lastSentToken = PlayerPrefs.GetString(LAST_SENT_TOKEN, string.Empty);
            lastGameUserId = PlayerPrefs.GetString(LAST_GAME_USER_ID, string.Empty);

            // The handler is attached before the provider starts, so a token raised once it is
            // running reaches OnTokenReceived.
            notificationProvider.TokenReceived += OnTokenReceived;
            notificationProvider.Initialize();

            authProvider.LoggedIntoGameAuth += OnGameUserIdChanged;
            authProvider.LoggedOffFromGameAuth += OnGameUserIdChanged;
        }

        /// <summary>
        /// Detaches the three handlers but does not stop the provider or clear the saved values.
        /// </summary>
        void ITPAppComponent.Shutdown()
        {
            notificationProvider.TokenReceived -= OnTokenReceived;
            authProvider.LoggedIntoGameAuth -= OnGameUserIdChanged;
            authProvider.LoggedOffFromGameAuth -= OnGameUserIdChanged;
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        /// <summary>
        /// Reports true at all times, even before Initialize has run.
        /// </summary>
        bool ITPAppComponent.Initialized()
        {
            return true;
        }
    }
}
