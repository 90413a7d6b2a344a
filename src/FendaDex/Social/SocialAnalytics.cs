/*
 * Turns Facebook login and transaction events into analytics events. Each public method builds a
 * list of named parameters and passes it to the injected IAnalytics in a single SendEvent call.
 * Enum values are lowercased by the two helpers before sending, so FacebookTransaction.Invite is
 * sent as "invite". A login event without a user still goes out, carrying only the action.
 */
using System.Collections.Generic;
using FendaDex.Social;

namespace FendaDex.Social
{
	internal class SocialAnalytics : ISocialAnalytics
	{
		#region Constant Variables

		private readonly IAnalytics analytics;


        private const string FACEBOOK_LOGIN = "tp_facebook_login";
        private const string FACEBOOK_TRANSACTION = "tp_facebook_transaction";

        private const string FB_TRANSACTION_TYPE = "fb_transaction_type";
        private const string FB_FROM_ID = "fb_from_id";
        private const string FB_TO_ID = "fb_to_id";
        private const string PRODUCT_NAME = "product_name";
        private const string FB_ACTION = "fb_action";

        private const string FB_FRIENDS_IN_APP = "fb_friends_in_app";
        private const string FB_ID = "fb_id";
        private const string FB_NAME = "fb_name";
        private const string FB_PROFILE_PIC_LINK = "fb_profile_pic_link";

        #endregion

        #region Initialization

        public SocialAnalytics(IAnalytics analytics)
		{
			analytics.ThrowIfNull("analytics");
			this.analytics = analytics;
		}

		#endregion
	
		#region Facebook Event Analytics
		
		public void LogFacebookLogin(TPSocial.FacebookLoginAction facebookAction, TPLoginUser loggedUser, List<TPSocialUser> userFriends)
		{
			var parameters = new List<AnalyticsParameter>()
			{
				new AnalyticsParameter(FB_ACTION, ActionToString(facebookAction)),
			};
				
			// With no user, the event carries only fb_action, and the friend count is dropped even
			// when userFriends is given.
			if (loggedUser == null)
				this.LogError("There is no logged user (value is null). Sending only action parameter.");
			else
			{
				parameters.Add(new AnalyticsParameter(FB_NAME, loggedUser.Name));
				parameters.Add(new AnalyticsParameter(FB_ID, loggedUser.UserId));
				parameters.Add(new AnalyticsParameter(FB_PROFILE_PIC_LINK, loggedUser.PictureUrl));

				// A null friend list leaves fb_friends_in_app out, while an empty list sends 0.
				if (userFriends != null)
					parameters.Add(new AnalyticsParameter(FB_FRIENDS_IN_APP, userFriends.Count));
			}

			analytics.SendEvent(FACEBOOK_LOGIN, parameters);
		}
					
		public void LogFacebookTransaction(TPSocial.FacebookTransaction transactionType, string productName, string fbFromID, string fbToID)
		{
			var parameters = new List<AnalyticsParameter>()
			{
				new AnalyticsParameter(FB_TRANSACTION_TYPE, TransactionTypeToString(transactionType)),
                new AnalyticsParameter(FB_FROM_ID, fbFromID),
                new AnalyticsParameter(PRODUCT_NAME, productName),
            };

			// A null or empty recipient leaves fb_to_id out, as in an app invite, which passes
			// string.Empty.
			if (!string.IsNullOrEmpty(fbToID))
			{
				parameters.Add(new AnalyticsParameter(FB_TO_ID, fbToID));
			}

            analytics.SendEvent(FACEBOOK_TRANSACTION, parameters);
		}
		
		#endregion
	
		private static string ActionToString(TPSocial.FacebookLoginAction action)
		{
			// ToString yields the member name, lowercased with invariant culture so the result
			// does not depend on the device locale; LogOut becomes "logout".
			return action.ToString().ToLowerInvariant();
		}
	
		private static string TransactionTypeToString(TPSocial.FacebookTransaction transaction)
		{
			return transaction.ToString().ToLowerInvariant();
		}
	}
}
