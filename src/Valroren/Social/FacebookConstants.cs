/*
 * Constants for social sharing and life gifting: an app link, an invite image address, a lives
 * object id and a player-name tag.
 */
namespace Valroren.Social
{
    public static class FacebookConstants
    {
        public const string APP_LINK = "https://fb.me/YOUR_APP_LINK_ID";
        public const string INVITE_IMAGE_URL = "https://images.example/invite_image.jpg";
        public const string LIVES_OBJECT_ID = "YOUR_LIVES_OBJECT_ID";
        public const string PLAYER_NAME_TAG = "{$PLAYER_NAME}";
        /// <summary>
        /// The remaining constants are locale keys for the titles, descriptions and buttons of
        /// request dialogs and inbox messages about sending and accepting lives, so these texts are
        /// looked up by key rather than written in code.
        /// </summary>
        public const string API_ACCEPT_TITLE_LOCALE_KEY = "facebook_api_request_title";
        public const string API_SEND_LIVES_TITLE_LOCALE_KEY = "facebook_api_send_title";
        public const string API_ACCEPT_DESCRIPTION_LOCALE_KEY = "facebook_api_request_description";
        public const string API_SEND_LIVES_DESCRIPTION_LOCALE_KEY = "facebook_api_send_description";
        public const string INBOX_SEND_LIVES_TITLE_LOCALE_KEY = "facebook_inbox_send_lives_title";
        public const string INBOX_SEND_LIVES_DESCRIPTION_LOCALE_KEY = "facebook_inbox_send_lives_description";
        public const string INBOX_SEND_LIVES_BUTTON_LOCALE_KEY = "facebook_inbox_send_lives_bt";
        public const string INBOX_ACCEPT_LIVES_TITLE_LOCALE_KEY = "facebook_inbox_accept_lives_title";
        public const string INBOX_ACCEPT_LIVES_DESCRIPTION_LOCALE_KEY = "facebook_inbox_accept_lives_description";
        public const string INBOX_ACCEPT_LIVES_BUTTON_LOCALE_KEY = "facebook_inbox_accept_lives_bt";
    }
}
