namespace FendaDex.Social
{
    /// <summary>
    /// The social user logged in on this device, with the access token of the session and the
    /// user id that token belongs to.
    /// </summary>
    public class TPLoginUser : TPSocialUser
    {
        public string AccessTokenString { get; private set; }

        public string UserId { get; private set; }

        public TPLoginUser(string id, string pictureUrl, string name, string accessTokenString, string userId)
            : base(id, pictureUrl, name)
        {
            AccessTokenString = accessTokenString;
            UserId = userId;
        }

        /// <summary>
        /// Logged by the callers, so the access token is left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[TPLoginUser: Id={0}, Name={1}, UserId={2}]", Id, Name, UserId);
        }
    }
}
