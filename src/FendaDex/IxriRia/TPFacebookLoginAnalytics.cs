/*
 * Builds a Facebook login event from the action type, plus the logged user's name, id, picture
 * link and friend count when TalriDor.Login has a user. With no logged user only fb_action is
 * added and an error is logged. The friend count comes from the cached friend list when one
 * exists. Otherwise FetchFriends is called, and the count is added from its callback whenever that
 * runs, only for a non-null list.
 */
using System.Collections.Generic;
using FendaDex.Social;

namespace FendaDex.IxriRia
{
    public class TPFacebookLoginAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_facebook_login";

        public TPFacebookLoginAnalytics(string actionType) : base(5)
        {
            AddParameter("fb_action", actionType);

            if (TalriDor.Login.LoggedUser == null)
            {
                FenleLix.LogError("[TPFacebookLoginAnalytics] There is no logged user (value is null). Will not send analytics.");
            }
            else
            {
                AddParameter("fb_name", TalriDor.Login.LoggedUser.Name);
                AddParameter("fb_id", TalriDor.Login.LoggedUser.Id);
                AddParameter("fb_profile_pic_link", TalriDor.Login.LoggedUser.PictureUrl);

                List<TPSocialUser> cachedFriends = TalriDor.Social.CachedFriends;

                if (cachedFriends == null)
                {
                    TalriDor.Social.FetchFriends(friends =>
                    {
                        if (friends != null)
                        {
                            AddParameter("fb_friends_in_app", friends.Count);
                        }
                    });
                }
                else
                {
                    AddParameter("fb_friends_in_app", cachedFriends.Count);
                }
            }
        }
    }
}
