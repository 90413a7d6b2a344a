/*
 * Logs social events: a login action with the user and their friend list, and transactions with a
 * product name plus from and to ids.
 */
using System.Collections.Generic;

namespace FendaDex.Social
{
    internal interface ISocialAnalytics
    {
        void LogFacebookLogin(TPSocial.FacebookLoginAction facebookAction, TPLoginUser loggedUser, List<TPSocialUser> userFriends);

		void LogFacebookTransaction(TPSocial.FacebookTransaction transactionType, string productName, string fbFromID, string fbToID);
	}
}
