/*
 * Handles sign-in and sign-out across a social network, an auth provider and cloud save. A
 * Facebook login signs into the social network and passes its token to the auth provider. It then
 * points cloud save at the new game user, syncs when cloud save is enabled and submits analytics;
 * a failed promise step signs out of the social network before reporting. A Firebase login uses
 * the installation only. As an app component it starts the Facebook SDK, rebuilds the logged user
 * and rechecks the connection on focus and resume.
 */
using System;
using Facebook.Unity;
using FendaDex.Auth;
using FendaDex.CloudSave;
using FendaDex.Social;
using RSG;

namespace FendaDex
{
    internal class TPLogin : ITPLogin, ITPAppComponent
    {
        /// <summary>
        /// Gets a TP Unity logged in user
        /// </summary>
        /// <value>The logged user.</value>
        public TPLoginUser LoggedUser { get; private set; }

        /// <summary>
        /// Raised after the per-call callback, with the same success flag, message and provider,
        /// for every outcome that goes through FinishLogin.
        /// </summary>
        public event ITPLoginResult OnLogin;
        public event ITPLoginResult OnLogout;

        private readonly IAuthProvider authProvider;
        private readonly ISocialNetwork socialNetwork;
        private readonly ICloudSaveServices cloudSaveServices;
        private readonly ISocialAnalytics socialAnalytics;

        /// <summary>
        /// True while a connection-status request is outstanding, so focus and resume notifications
        /// that arrive together send only one request.
        /// </summary>
        private bool isRefreshingLoginStatus;

        public TPLogin(IAuthProvider authProvider, ISocialNetwork socialNetwork, ICloudSaveServices cloudSaveServices, ISocialAnalytics socialAnalytics)
        {
            Extensions.ThrowIfNull(authProvider, "authProvider");
            Extensions.ThrowIfNull(socialNetwork, "socialNetwork");
            Extensions.ThrowIfNull(cloudSaveServices, "cloudSaveServices");
            Extensions.ThrowIfNull(socialAnalytics, "socialAnalytics");

            this.authProvider = authProvider;
            this.socialNetwork = socialNetwork;
            this.cloudSaveServices = cloudSaveServices;
            this.socialAnalytics = socialAnalytics;
        }

        #region Public Methods

        /// <summary>
        /// Try login in background.
        /// </summary>
        public void Login(ITPLoginResult callback = null, Providers provider = Providers.Facebook)
        {
            // An unsupported provider replies straight to the callback with Providers.Facebook,
            // whatever was asked for, and neither raises OnLogin nor updates the cloud save user
            // id.
            switch (provider)
            {
                case Providers.Facebook:
                    LoginCrossApp(callback);
                    break;
                case Providers.Firebase:
                    LoginAnonimously(callback);
                    break;
                default:
                    this.LogError("The identity provider is not supported");
                    if (callback != null)
                    {
                        callback(false, "The identity provider is not supported", Providers.Facebook);
                    }
                    break;
            }
        }

        public void Logout(ITPLoginResult callback = null, Providers provider = Providers.Facebook)
        {
            switch (provider)
            {
                case Providers.Facebook:
                    LogoutCrossApp(callback);
                    break;
                case Providers.Firebase:
                    LogoutGameUser(callback);
                    break;
                default:
                    // Unlike Login, an unsupported provider here goes through FinishLogout, so
                    // OnLogout is raised with the requested provider.
                    FinishLogout(callback, false, "Error on logout, the identity provider is not supported.", provider);
                    break;
            }
        }

        public bool IsLoggedIntoSocial()
        {
            return socialNetwork != null && socialNetwork.IsLoggedIn();
        }

        #endregion Public Methods

        #region Login

        private void LoginCrossApp(ITPLoginResult callback)
        {
            if (socialNetwork == null)
            {
                FinishLoginWithError(callback, "Social network not ready yet", Providers.Facebook);
                return;
            }

            socialNetwork.Login((success, loggedUser, loginMessage) =>
            {
                if (!success)
                {
                    FinishLoginWithError(callback, loginMessage, Providers.Facebook);
                }
                else
                {
                    // LoggedUser is set before the auth provider login, so it stays set during the
                    // later steps; on failure it is cleared only if the social logout succeeds.
                    LoggedUser = loggedUser;
                    authProvider.LoginWithFacebook(loggedUser.AccessTokenString, loggedUser.UserId)
                        .Then(() =>
                        {
                            // The cloud save user id must follow the new game user before the
                            // sync, so the sync works on that user's data. Returning the promise
                            // makes the next step wait for the sync.
                            UpdateCloudSaveGameUserId();
                            return TrySyncCloudSave();
                        })
                        .Then(() =>
                        {
                            this.Log("Finished syncing with cloud save");
                            SubmitCrossAppLoginAnalytics();
                            FinishLoginWithSuccess(callback, Providers.Facebook);
                        })
                        .Catch(exception =>
                        {
                            // Rejections from the auth login or the sync land here. The error is
                            // reported with the original exception's message, whatever the outcome
                            // of the social logout.
                            LogoutFromIdentityProvider((logoutSuccess, message) =>
                            {
                                FinishLoginWithError(callback, exception, Providers.Facebook);
                            });
                        })
                        .Done();
                }
            });
        }

        /// <summary>
        /// When cloud save is disabled, an already resolved promise is returned, so the login chain
        /// goes on without syncing.
        /// </summary>
        private IPromise TrySyncCloudSave()
        {
            return cloudSaveServices.ServicesAreEnabled ? cloudSaveServices.Sync() : Promise.Resolved();
        }

        private void LoginAnonimously(ITPLoginResult callback = null)
        {
            if (authProvider == null)
            {
                FinishLoginWithError(callback, "[TPLogin] Cannot login installation because Firebase is not ready yet", Providers.Firebase);
                return;
            }

            // Installation login does no cloud sync; it only repoints the cloud save user id
            // before finishing.
            authProvider.LoginWithInstallation()
                .Then(() =>
                {
                    UpdateCloudSaveGameUserId();
                    FinishLoginWithSuccess(callback, Providers.Firebase);
                })
                .Catch(exception => { FinishLoginWithError(callback, exception, Providers.Firebase); })
                .Done();
        }

        void FinishLoginWithSuccess(ITPLoginResult callback, Providers provider)
        {
            FinishLogin(callback, true, "Login finished successfully. Provider: " + provider, provider);
        }

        void FinishLoginWithError(ITPLoginResult callback, Exception exception, Providers provider)
        {
            FinishLoginWithError(callback, exception.Message, provider);
        }

        void FinishLoginWithError(ITPLoginResult callback, string errorMessage, Providers provider)
        {
            FinishLogin(callback, false, errorMessage, provider);
        }

        /// <summary>
        /// The order is log, cloud save id update, per-call callback, then OnLogin. The id update
        /// here also covers failure paths, so after any login finishes, cloud save follows the auth
        /// provider's current game user.
        /// </summary>
        void FinishLogin(ITPLoginResult callback, bool success, string message, Providers provider)
        {
            if (!string.IsNullOrEmpty(message))
            {
                if (success)
                {
                    this.Log(message);
                }
                else
                {
                    this.LogError(message);
                }
            }

            UpdateCloudSaveGameUserId();
            if (callback != null)
            {
                callback(success, message, provider);
            }

            if (OnLogin != null)
            {
                OnLogin(success, message, provider);
            }
        }

        void RefreshLoginStatus()
        {
            if (!IsLoggedIntoSocial() || isRefreshingLoginStatus)
            {
                return;
            }

            isRefreshingLoginStatus = true;
            // If the app is no longer connected, Logout runs with its defaults, which is the
            // Facebook path with no callback, so only OnLogout reports the logout. The pending
            // flag is cleared only inside this callback.
            socialNetwork.FetchAppConnectionStatus((stillConnected, message) =>
            {
                if (!stillConnected)
                {
                    Logout();
                }

                isRefreshingLoginStatus = false;
            });
        }

        private void SubmitCrossAppLoginAnalytics()
        {
            if (LoggedUser != null)
            {
                // Analytics wait for the friends list, and LoggedUser is read when that list
                // arrives, not when the request is made.
                socialNetwork.GetFriends(friends =>
                {
                    socialAnalytics.LogFacebookLogin(TPSocial.FacebookLoginAction.LogIn, LoggedUser, friends);
                    this.Log("Logged user: {0}", LoggedUser);
                });
            }
            else
            {
                this.LogError("Cant send analytics for a null logged user");
            }
        }
        #endregion

        #region Logout

        private void LogoutCrossApp(ITPLoginResult callback = null)
        {
            // Failing this check reports an error through FinishLogout without contacting the
            // social network.
            if (!IsLoggedIntoSocial())
            {
                FinishLogout(callback, false, "Cannot logout from Facebook because it is not logged in", Providers.Facebook);
                return;
            }

            LogoutFromIdentityProvider((success, message) => { FinishLogout(callback, success, message, Providers.Facebook); });
        }

        /// <summary>
        /// Used both by logout and by failed Facebook logins. On a successful social logout it
        /// clears LoggedUser, logs the cross user out of the auth provider and switches to an
        /// installation game user. The callback runs on both outcomes.
        /// </summary>
        private void LogoutFromIdentityProvider(Action<bool, string> callback = null)
        {
            this.Log("Logging out of Facebook.");
            socialNetwork.Logout((success, message) =>
            {
                if (success)
                {
                    LoggedUser = null;
                    authProvider.LogoutCrossUser();
                    ChangeLoggedGameUser();
                }

                if (callback != null)
                {
                    callback(success, message);
                }
            });
        }

        /// <summary>
        /// The game user is logged out before the installation login starts; the cloud save id is
        /// cleared at once and takes the new user when that login is done.
        /// </summary>
        private void ChangeLoggedGameUser()
        {
            authProvider.LogoutGameUser();
            // A failed installation login is only logged as a warning; it does not change the
            // result passed to the logout's callback.
            authProvider.LoginWithInstallation()
                .Then(() => UpdateCloudSaveGameUserId())
                .Catch(exception => this.LogWarning("Installation login after logout failed: {0}", exception.Message))
                .Done();
            UpdateCloudSaveGameUserId();
        }

        private void LogoutGameUser(ITPLoginResult callback)
        {
            // Unlike the Facebook path, this runs synchronously and reports success once the auth
            // provider call returns.
            authProvider.LogoutGameUser();
            UpdateCloudSaveGameUserId();
            FinishLogout(callback, true, "Logged out successfully", Providers.Firebase);
        }

        /// <summary>
        /// Mirrors FinishLogin, but raises OnLogout instead of OnLogin.
        /// </summary>
        void FinishLogout(ITPLoginResult callback, bool success, string message, Providers provider)
        {
            if (!string.IsNullOrEmpty(message))
            {
                if (success)
                {
                    this.Log(message);
                }
                else
                {
                    this.LogError(message);
                }
            }

            UpdateCloudSaveGameUserId();
            if (callback != null)
            {
                callback(success, message, provider);
            }

            if (OnLogout != null)
            {
                OnLogout(success, message, provider);
            }
        }
#endregion

#region  Utils

        /// <summary>
        /// Copies the auth provider's current game user id into cloud save; it is called at each
        /// point where the game user may have changed.
        /// </summary>
        void UpdateCloudSaveGameUserId()
        {
            var userId = authProvider.GetGameUserId();
            cloudSaveServices.SetUserId(userId);
        }

#endregion
		
#region  ITPAppComponent

        void ITPAppComponent.Initialize()
        {
            // An SDK that is already initialized only needs the activation call; otherwise
            // ActivateApp is passed as the init callback.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // The delegate is cached in a static field, so every instance reuses the same one.
                if (InitDelegate == null)
                {
                    InitDelegate = FB.ActivateApp;
                }

                FB.Init(InitDelegate, null);
            }

            if (IsLoggedIntoSocial())
            {
                // An existing social session rebuilds LoggedUser from the fetched profile and the
                // SDK's current access token.
                socialNetwork.FetchUserData("me", socialUser =>
                {
                    var accessToken = AccessToken.CurrentAccessToken;
                    LoggedUser = new TPLoginUser(socialUser.Id, socialUser.PictureUrl, socialUser.Name, accessToken.TokenString, accessToken.UserId);
                    this.Log("LoggedUser: {0}", LoggedUser);
                });
            }

            // This runs without waiting for the profile fetch.
            UpdateCloudSaveGameUserId();
        }

        void ITPAppComponent.Shutdown(){ }

        /// <summary>
        /// Focus and resume both trigger a connection recheck, which logs out if the app's
        /// connection was removed.
        /// </summary>
        void ITPAppComponent.NotifyGotFocus()
        {
            RefreshLoginStatus();
        }

        void ITPAppComponent.NotifyAppResume()
        {
            RefreshLoginStatus();
        }

        void ITPAppComponent.NotifyAppPause() { }
        void ITPAppComponent.NotifyLostFocus(){ }
        void ITPAppComponent.ForcePersist(){ }
        /// <summary>
        /// Reports ready at once, so the lifecycle manager's WaitUntil moves on straight after
        /// Initialize.
        /// </summary>
        bool ITPAppComponent.Initialized(){ return true; }

        private static InitDelegate InitDelegate;
#endregion

    }
}
