using System;
using JetBrains.Annotations;
using RSG;

namespace FendaDex.Auth
{
    /// <summary>
    /// Logins return promises, while ID token requests report through an ITPAuthResult callback.
    /// Both logout methods sign in again with a new anonymous account, so LoggedOffFromGameAuth can
    /// be followed by LoggedIntoGameAuth. GetGameUserId and GetServerUserId are marked NotNull, so
    /// callers need not null-check their results.
    /// </summary>
    public interface IAuthProvider
    {
        /// <summary>
        /// Fired when game login is successful
        /// </summary>
        event EventHandler LoggedIntoGameAuth;

        /// <summary>
        /// Fired when game login logs off
        /// </summary>
        event EventHandler LoggedOffFromGameAuth;

        /// <summary>
        /// Logout only from game account and relogin with new anonymous account.
        /// </summary>
        void LogoutGameUser();

        /// <summary>
        /// Logout from both game server account and cross app account and relogin with new anonymous account.
        /// </summary>
        void LogoutCrossUser();

        /// <summary>
        /// Game login implicitly using UUID saved in installation.
        /// </summary>
        IPromise LoginWithInstallation();

        /// <summary>
        /// Is this device relying on an already existing game account?
        /// </summary>
        bool IsAnonymous();

        /// <summary>
        /// Game login explicitly using Facebook token and id as credentials. 
        /// </summary>
        IPromise LoginWithFacebook(string facebookToken, string facebookUserId);
 
        /// <summary>
        /// This method returns user id from the game account.
        /// </summary>
        /// <returns>User id.</returns>
        [NotNull]
        string GetGameUserId();

        /// <summary>
        /// This method returns user id from the server user credentials.
        /// </summary>
        /// <returns>User id.</returns>
        [NotNull]
        string GetServerUserId();

        /// <summary>
        /// Gets the ID Token of the user's game account. Callback runs when complete.
        /// </summary>
        /// <param name="callback">The callback being invoked when the ID Token is successfully retrieved</param>
        /// <param name="providerId">The provider that the user is going to login/is logged</param>
        void GetGameIdToken(ITPAuthResult callback, Providers providerId);

        /// <summary>
        /// Gets the ID Token of the user's cross account. Callback runs when complete.
        /// </summary>
        /// <param name="callback">The callback being invoked when the ID Token is successfully retrieved</param>
        /// <param name="providerId">The provider that the user is going to login/is logged</param>
        void GetCrossAppIdToken(ITPAuthResult callback, Providers providerId);
    }
}
