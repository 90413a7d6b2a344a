/*
 * Path fragments for the auth service, with the API version built into the base users path.
 */
using System;

namespace FendaDex.Auth
{
    public static class TPAuthConsts
    {
        /// <summary>
        /// This has no access modifier, so it is private and only the composed AUTH_SERVICE exposes
        /// it; both are const, so AUTH_SERVICE is joined at compile time into "/auth/v3/users".
        /// </summary>
        const String CURRENT_API_VERSION = "v3";
        internal const string AUTH_SERVICE = "/auth/" + CURRENT_API_VERSION + "/users";
        internal const string ACTION_LOGIN_FACEBOOK = "/actions/facebook/login";
        internal const string ACTION_LOGIN_GAME = "/actions/game-login";
        internal const string ACTION_LINK_FACEBOOK = "/actions/facebook/link";
    }
}
