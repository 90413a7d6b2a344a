// Stand-in for the Facebook SDK (Facebook.Unity.AccessToken): the token of the logged-in user, held in memory.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The token of the logged-in user; null while logged out.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
