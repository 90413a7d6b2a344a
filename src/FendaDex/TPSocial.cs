using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex.Social;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using FendaDex;

namespace FendaDex
{
	/// <summary>
	/// Adapter between the game and the Facebook SDK. It caches the friend list and pending
	/// requests, and it reports each completed social action through the injected analytics.
	/// </summary>
	internal class TPSocial : ISocialNetwork, ITPAppComponent
	{
		#region Constant Variables

		/// <summary>
		/// Injected so every login and transaction event goes through one place. The constructor
		/// rejects null, so later calls need no check.
		/// </summary>
		private readonly ISocialAnalytics socialAnalytics;
			
		#endregion

		#region Enuns

		/// <summary>
		/// ActionToString in SocialAnalytics lowercases these names, so renaming a member changes
		/// the analytics value that gets sent.
		/// </summary>
		public enum FacebookLoginAction
		{
			LogIn,
			LogOut
		}

		/// <summary>
		/// These names are lowercased into the transaction type parameter, so renaming a member
		/// changes the reported event data.
		/// </summary>
		public enum FacebookTransaction
		{
			Accept,
			Ask,
			Claim,
			Invite,
			Send
		}
			
		#endregion

		#region Initializaion

		public TPSocial(ISocialAnalytics socialAnalytics)
		{
			socialAnalytics.ThrowIfNull("socialAnalytics");
			this.socialAnalytics = socialAnalytics;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Stays null until the first successful FetchSocialRequests, and goes back to null on a
		/// failed fetch, on logout or on shutdown. Callers must handle null.
		/// </summary>
		public Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>> CachedRequests { get; private set; }
		/// <summary>
		/// Null means "not fetched". GetFriends treats any non-null list, including an empty one,
		/// as a cache hit and skips the network.
		/// </summary>
		public List<TPSocialUser> CachedFriends { get; private set; }

		/// <summary>
		/// Every gift, ask and invite call checks this first, so a player who is offline or logged
		/// out gets an immediate false instead of an SDK dialog.
		/// </summary>
		public bool IsAvailable { get { return IsLoggedIn() && Utils.CheckInternetConnection(); } }
		#endregion

		#region Interface ISocialNetwork

		public bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public void Login(SocialLoginCallback callback)
		{
			// Reports the current login state instead of attempting a login. The SDK must be
			// initialized before LogInWithReadPermissions can be used.
			if (!FB.IsInitialized && callback != null)
			{
				callback(FB.IsLoggedIn, null, "Facebook not Initialized");
				return;
			}

			// "user_friends" is required for the friends query in FetchFriends. Without it, that
			// query cannot return the friend list.
			List<string> permissions = new List<string> { "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions(permissions, (result) =>
				{
					if (!String.IsNullOrEmpty(result.Error))
					{
						this.LogError("Failed to login with Facebook: {0}", result.Error);
						if (callback != null)
							callback(false, null, result.Error);
						return;
					}


					// A successful SDK login alone does not count as success. The profile fetch
					// must also return a user, or the callback reports failure.
					FetchUserData("me", (socialUser) =>
					{
						TPLoginUser loginUser = null;
						if (socialUser != null)
						{
							// Keeps both the profile id from the Graph query and the token's user
							// id, so callers get the token and its owner together.
							loginUser = new TPLoginUser(socialUser.Id, socialUser.PictureUrl, socialUser.Name, result.AccessToken.TokenString, result.AccessToken.UserId);
							this.Log("Facebook user Id: {0}", loginUser.UserId);
						}
						else this.LogError("Failed to fetch user data from Facebook.");

						bool succeded = (loginUser != null);

						if (callback != null)
							callback(succeded, loginUser, result.Error ?? string.Empty);
					});
				});
		}

		public void Logout(SocialLogoutCallback callback = null)
		{
			FB.LogOut();
			// The SDK logout may not take effect at once, so the analytics and cache clearing wait
			// until IsLoggedIn turns false.
			FenviZo.RunWhenCondition(() => { return !IsLoggedIn(); }, () =>
			{
				// Uses the cached friends if there are any, so the logout event can include a
				// friend count without a new request.
				GetFriends((friends) =>
				{
					socialAnalytics.LogFacebookLogin(FacebookLoginAction.LogOut, TalriDor.Login.LoggedUser, friends);
					if (callback != null)
						callback(true, "Logged out successfully");

					// The cache is cleared only after the callback runs, so the callback can still
					// read CachedFriends and CachedRequests.
					ClearCache();
				});
			});
		}

		/// <summary>
		/// Checks if FB app id is connected to Server to allow app invite.
		/// </summary>
		/// <param name="callback">Callback.</param> (boolean - successful, string - error message)
		public void FetchAppConnectionStatus(FetchAppConnectionStatusCallback callback)
		{
			if (IsLoggedIn())
			{
				FB.API("/me?fields=id", HttpMethod.GET, (res) =>
				{
					var succeded = (String.IsNullOrEmpty(res.Error) || String.IsNullOrEmpty(res.RawResult));
					callback(succeded, res.Error);
				});
			}
			else
			{
				// User is not logged in, so one can't check that status: return false
				FenviZo.RunWithDelay(0f, () => { callback(false, string.Empty); });
			}
		}

		public void FetchUserData(string userId, Action<TPSocialUser> callback)
		{
			// This only warns. The request is still sent, and a failure shows up as a null user in
			// the callback.
			if (!FB.IsLoggedIn) this.LogWarning("Not logged in Facebook to fetch user data");

			// For example, userId "me" gives "/me?fields=id,name,picture.fields(url)". The fields
			// must match what ParseUser reads.
			string path = "/{0}?fields=id,name,picture.fields(url)".FormatInvariant(userId);
			FB.API(path, HttpMethod.GET, (result) =>
			{
				TPSocialUser socialUser = null;

				if (String.IsNullOrEmpty(result.Error) && !result.Cancelled)
				{
					JSONNode userJsonNode = JSON.Parse(result.RawResult);
					socialUser = ParseUser(userJsonNode);
				}
				else this.LogError("Error fetching user data: {0}. {1}", result.Error, result.RawResult);

				if (callback != null)
					callback(socialUser);
			});
		}

		/// <summary>
		/// Calls Facebooks App Invite to invite his friends that are not using the game yet.
		/// </summary>
		/// <param name="facebookAppLink">Facebook App link (from Facebook dev page)</param>
		/// <param name="urlImage">Image url.</param>
		/// <param name="callback">Callback(bool:success).</param>
		public void AppInvite(string facebookAppLink, string urlImage, Action<bool> callback = null)
		{
			if (!IsAvailable)
			{
				if (callback != null)
					callback(false);
				return;
			}

			// new Uri throws on a null or malformed link or image URL before the dialog opens, and
			// in that case the callback is not called.
			FB.Mobile.AppInvite(new Uri(facebookAppLink), new Uri(urlImage), (IAppInviteResult inviteResult) =>
			{
				// A cancelled dialog counts as failure even when there is no error, and no
				// analytics event is sent for it.
				var succeded = (inviteResult.Error == null) && !inviteResult.Cancelled;

				var accessToken = AccessToken.CurrentAccessToken;
				if (succeded)
				{
					socialAnalytics.LogFacebookTransaction(FacebookTransaction.Invite, FB.AppId, accessToken.UserId, string.Empty);
				}

				if (callback != null)
					callback(succeded);
			});
		}

		/// <summary>
		/// Send Facebook Request to a specified list of users.
		/// </summary>
		/// <param name="requestMessage">Request message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="requestData">Custom request data, that comes with request when retrieving.</param>
		/// <param name="requestTitle">Request title.</param>
		/// <param name="callback">Callback(bool:success).</param>
		public void SendGift(string requestMessage, string objectId, string requestData, string requestTitle, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error sending gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// With the "app_users" filter, the dialog only offers friends who already use the app.
			// The analytics get one Send event per recipient the player actually chose.
			FB.AppRequest(requestMessage, OGActionType.SEND, objectId, new List<object> { "app_users" }, null, null, requestData, requestTitle, (requestResult) =>
			{
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;
				var accessToken = AccessToken.CurrentAccessToken;

				if (succeded)
				{
					// Recipients come from the dialog result, not from the request, so each logged
					// event matches a friend who was actually sent the request.
					foreach (var receiver in requestResult.To)
					{
						socialAnalytics.LogFacebookTransaction(FacebookTransaction.Send, objectId, accessToken.UserId, receiver);
					}
				}
				else if (requestResult.Error != null)
				{
					this.LogError("Error sending gift: {0}", requestResult.Error);
				}

				if (callback != null)
					callback(succeded);
			});
		}

		/// <summary>
		/// Send Facebook Request to a specified list of users.
		/// </summary>
		/// <param name="requestMessage">Request message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="requestData">Custom request data, that comes with request when retrieving.</param>
		/// <param name="requestTitle">Request title.</param>
		/// <param name="toUsers">List of users that will receive the request.</param>
		/// <param name="callback">Callback(bool:success).</param>
		public void SendGiftToUser(string requestMessage, string objectId, string requestData, string requestTitle, List<TPSocialUser> toUsers, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error sending gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// Only the Id of each user is sent. toUsers must not be null, and none of its entries
			// may be null.
			List<string> friendsToSend = toUsers.Select(usr => usr.Id).ToList();

			FB.AppRequest(requestMessage, OGActionType.SEND, objectId, friendsToSend, requestData, requestTitle, (requestResult) =>
			{
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;
				var accessToken = AccessToken.CurrentAccessToken;

				if (succeded)
				{
					foreach (var receiver in requestResult.To)
					{
						socialAnalytics.LogFacebookTransaction(FacebookTransaction.Send, objectId, accessToken.UserId, receiver);
					}
				}
				else if (requestResult.Error != null)
				{
					this.LogError("Error sending gift: {0}", requestResult.Error);
				}

				if (callback != null)
					callback(succeded);
			});
		}

		/// <summary>
		/// Ask for Facebook request from a specified list of users.
		/// </summary>
		/// <param name="requestMessage">Request message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="requestData">Custom request data, that comes with request when retrieving.</param>
		/// <param name="requestTitle">Request title.</param>
		/// <param name="callback">Callback(bool:success).</param>
		public void AskForGift(string requestMessage, string objectId, string requestData, string requestTitle, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error asking for gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// Same flow as SendGift, but with the ASKFOR action, so recipients see a request for
			// the object instead of a gift.
			FB.AppRequest(requestMessage, OGActionType.ASKFOR, objectId, new List<object> { "app_users" }, null, null, requestData, requestTitle, (requestResult) =>
			{
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;

				var accessToken = AccessToken.CurrentAccessToken;
				if (succeded)
				{
					foreach (var receiver in requestResult.To)
					{
						socialAnalytics.LogFacebookTransaction(FacebookTransaction.Ask, objectId, accessToken.UserId, receiver);
					}
				}
				else if (requestResult.Error != null)
				{
					this.LogError("Error asking for gift: {0}", requestResult.Error);
				}

				if (callback != null)
					callback(succeded);
			});
		}

		/// <summary>
		/// Ask for Facebook request from a specified list of users.
		/// </summary>
		/// <param name="requestMessage">Request message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="requestData">Custom request data, that comes with request when retrieving.</param>
		/// <param name="requestTitle">Request title.</param>
		/// <param name="toUsers">List of users that will receive the request.</param>
		/// <param name="callback">Callback(bool:success).</param>
		public void AskForGiftToUser(string requestMessage, string objectId, string requestData, string requestTitle, List<TPSocialUser> toUsers, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error asking for gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// Users are mapped to their ids, as in SendGiftToUser. A null list throws here, before
			// any request goes out.
			List<string> usersToAskGift = toUsers.Select(usr => usr.Id).ToList();

			FB.AppRequest(requestMessage, OGActionType.ASKFOR, objectId, usersToAskGift, requestData, requestTitle, (requestResult) =>
			{
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;

				var accessToken = AccessToken.CurrentAccessToken;
				if (succeded)
				{
					foreach (var receiver in requestResult.To)
					{
						socialAnalytics.LogFacebookTransaction(FacebookTransaction.Ask, objectId, accessToken.UserId, receiver);
					}
				}
				else if (requestResult.Error != null)
				{
					this.LogError("Error asking for gift: {0}", requestResult.Error);
				}

				if (callback != null)
					callback(succeded);
			});
		}

		/// <summary>
		/// Removes a request.
		/// </summary>
		/// <param name="requests">Request to be removed.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void DeleteRequest(TPSocialRequest request, Action<bool> callback = null)
		{
			// The request id is used as the Graph path. Deleting that node removes the pending
			// request for this player.
			FB.API(request.requestId, HttpMethod.DELETE, delegate (IGraphResult requestResult)
			{
				if (requestResult.Error != null)
				{
					this.LogError("Error deleting request: {0}", requestResult.Error);
				}

				if (callback != null)
					callback((requestResult.Error == null) && !requestResult.Cancelled);
			}
			, new Dictionary<string, string>());

		}

		/// <summary>
		/// Removes a request.
		/// </summary>
		/// <param name="requests">Request to be removed.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void DeleteRequest(List<TPSocialRequest> requests, Action<bool> callback = null)
		{
			// The ids are sent as one JSON array in a single batch DELETE. For two requests "a"
			// and "b", the path becomes ?ids=["a","b"].
			var jsonQuery = new JSONArray();
			foreach (var request in requests)
			{
				jsonQuery.Add(new JSONData(request.requestId));
			}

			FB.API("?ids={0}".FormatInvariant(jsonQuery), HttpMethod.DELETE, delegate (IGraphResult requestResult)
			{
				if (requestResult.Error != null)
				{
					this.LogError("Error deleting request: {0}", requestResult.Error);
				}

				// The batch succeeds or fails as a whole. The callback cannot tell which ids were
				// deleted.
				if (callback != null)
					callback((requestResult.Error == null) && !requestResult.Cancelled);
			}
			, new Dictionary<string, string>());

		}

		/// <summary>
		/// Accept a single gift request, removing it and logging facebook transaction (analytics).
		/// </summary>
		/// <param name="gift">Gift to accept.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void ClaimGift(TPSocialRequest gift, Action<bool> callback)
		{
			var gifts = new List<TPSocialRequest>() { gift };
			ClaimGift(gifts, callback);
		}

		/// <summary>
		/// Accept a list of gift requests, removing them and logging facebook transaction (analytics).
		/// </summary>
		/// <param name="gifts">List of gifts to accept.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void ClaimGift(List<TPSocialRequest> gifts, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error claiming gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// Only SEND requests can be claimed. A list with any other type is rejected before
			// anything is deleted.
			var notGiftsCount = gifts.Count(s => s.requestType != TPSocialRequest.RequestType.SEND);
			if (notGiftsCount == 0)
			{
				// Analytics are logged only after the delete succeeds, so a failed delete never
				// records a Claim that did not happen.
				DeleteRequest(gifts, deleteSuccess =>
				{
					if (deleteSuccess)
					{
						foreach (var gift in gifts)
						{
							socialAnalytics.LogFacebookTransaction(FacebookTransaction.Claim, gift.objectId, gift.from.Id, gift.to.Id);
						}
					}
					if (callback != null)
						callback(deleteSuccess);
				});
			}
			else
			{
				this.LogError("Not all requests are gifts");
				if (callback != null)
					callback(false);
			}
		}

		/// <summary>
		/// Accepts a single solicitation, removing request asking for it and sending it to the other user.
		/// 
		/// ATTENTION: For now this function only works with single solicitation, not supporting multiple
		/// solicitation at once.
		/// </summary>
		/// <param name="solicitations">Single solicitation to accept.</param>
		/// <param name="message">Message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="data">Custom gift data, that comes with request when retrieving.</param>
		/// <param name="title">Gift title.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void AcceptSolicitation(List<TPSocialRequest> solicitations, string message, string objectId, string data, string title, Action<bool> callback)
		{
			if (!IsAvailable)
			{
				this.LogError("Error claiming gift: facebook not available.");
				if (callback != null)
					callback(false);
				return;
			}

			// Every entry must be an ASKFOR. A mixed list is rejected so that no gift is sent in
			// reply to a non-request.
			var notSolicitationsCount = solicitations.Count(s => s.requestType != TPSocialRequest.RequestType.ASKFOR);
			if (notSolicitationsCount == 0)
			{
				//Solicitations wont come together, as their messages and sender wont match

				var users = new List<TPSocialUser>();
				// Each gift goes back to whoever asked, so the recipients are the senders of the
				// solicitations.
				foreach (var solic in solicitations)
				{
					users.Add(solic.from);
				}

				// The solicitations are deleted before the gifts are sent. If the later send
				// fails, the solicitations are already gone and cannot be retried from the cache.
				DeleteRequest(solicitations, deleteSuccess =>
				{
					if (deleteSuccess)
					{
						// SendGiftToUser checks IsAvailable again. If the connection dropped after
						// the delete, sendSuccess is false.
						SendGiftToUser(message, objectId, data, title, users, (sendSuccess) =>
						{
							if (sendSuccess)
							{
								foreach (var solic in solicitations)
								{
									socialAnalytics.LogFacebookTransaction(FacebookTransaction.Accept, objectId, solic.from.Id, solic.to.Id);
								}
							}
							else
							{
								this.LogError("Error sending gifts...");
							}

							if (callback != null)
								callback(sendSuccess);
						});
					}
					else
					{
						this.LogError("Error deleting solicitations before send gifts");
						if (callback != null)
							callback(false);
					}
				});
			}
			else
			{
				this.LogError("Not all requests are solicitations");
				if (callback != null)
					callback(false);
			}
		}

		/// <summary>
		/// Accepts a single solicitation, removing request asking for it and sending it to the other user.
		/// 
		/// ATTENTION: For now this function only works with single solicitation, not supporting multiple
		/// solicitation at once.
		/// </summary>
		/// <param name="solicitation">Single solicitation to accept.</param>
		/// <param name="message">Message to show when sending gifts.</param>
		/// <param name="objectId">Object identifier (from Facebook page).</param>
		/// <param name="data">Custom gift data, that comes with request when retrieving.</param>
		/// <param name="title">Gift title.</param>
		/// <param name="callback">Callback (bool:success).</param>
		public void AcceptSolicitation(TPSocialRequest solicitation, string message, string objectId, string data, string title, Action<bool> callback)
		{
			var solicitations = new List<TPSocialRequest>() { solicitation };
			AcceptSolicitation(solicitations, message, objectId, data, title, callback);
		}

		/// <summary>
		/// Gets the facebook's friends.
		/// </summary>
		/// <param name="callback">Callback when receives success.</param>
		public void GetFriends(Action<List<TPSocialUser>> onFriendGetAction)
		{
			// Without a callback there is nothing to deliver, so no fetch is started and the cache
			// is not refreshed.
			if (onFriendGetAction == null)
				return;

			if (CachedFriends != null)
			{
				onFriendGetAction(CachedFriends);
			}
			else
			{
				FetchFriends(onFriendGetAction);
			}
		}

		/// <summary>
		/// Fetchs the facebook's friends.
		/// </summary>
		/// <param name="callback">Callback when receives success.</param>
		public void FetchFriends(Action<List<TPSocialUser>> callback = null)
		{
			FB.API("/me?fields=friends.fields(id,name,picture)", HttpMethod.GET, (requestResult) =>
			{
				// The cache is reset before the result is checked, so a failed fetch leaves it
				// null and the next GetFriends tries again.
				CachedFriends = null;
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;
				if (succeded)
				{
					CachedFriends = new List<TPSocialUser>();

					JSONNode getFriendsResult = JSON.Parse(requestResult.RawResult)["friends"];

					// Assumes the "friends.data" shape from the Graph response. Only the first
					// page of the response is read.
					foreach (JSONNode user in getFriendsResult["data"].Childs)
					{
						TPSocialUser userData = ParseUser(user);
						CachedFriends.Add(userData);
					}

					var analytics = TPSingleton<FendaDex.SyriVik>.Instance;
					// The friend count is also kept as a user property, separate from the login
					// event parameter.
					analytics.SetUserProperty("fb_friends_in_app", CachedFriends.Count.ToString());
				}
				else if (requestResult.Error != null)
				{
					this.LogError("Error fetching friends: {0}", requestResult.Error);
				}
				// The callback gets null on failure and a list, possibly empty, on success.
				if (callback != null)
					callback(CachedFriends);

			}, new Dictionary<string, string>());
		}

		/// <summary>
		/// Fetch the user's social network requests from Facebook.
		/// </summary>
		/// <param name="callback">Callback (bool:success).</param>
		public void FetchSocialRequests(Action<Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>>> callback = null)
		{
			FB.API("me?fields=apprequests.fields(action_type,object,message,data,id,from.fields(id,name,picture),to.fields(id,name,picture.fields(url)),created_time)", HttpMethod.GET,
				(requestResult) =>
			{
				// Same reset rule as FetchFriends: the cache is null after a failure and non-null
				// after any success.
				CachedRequests = null;
				var succeded = (requestResult.Error == null) && !requestResult.Cancelled;
				if (succeded)
				{
					CachedRequests = new Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>>();
					// Every request type gets a list, even an empty one, so callers can index by
					// any type without a key check.
					foreach (TPSocialRequest.RequestType type in Enum.GetValues(typeof(TPSocialRequest.RequestType)))
					{
						CachedRequests[type] = new List<TPSocialRequest>();
					}

					JSONNode getRequestsResult = JSON.Parse(requestResult.RawResult)["apprequests"];

					foreach (JSONNode socialRequest in getRequestsResult["data"].Childs)
					{
						// Unknown action types map to OTHER. Those requests are not cached.
						var requestType = TPSocialRequest.GetRequestTypeByFacebook(socialRequest["action_type"].Value);
						JSONNode fromNode = socialRequest["from"];
						JSONNode toNode = socialRequest["to"];

						TPSocialRequest socialNetworkRequest = new TPSocialRequest((string)socialRequest["object"]["id"], (string)socialRequest["object"]["title"], (string)socialRequest["message"], (string)socialRequest["data"], (string)socialRequest["id"],
										 ParseUser(fromNode), ParseUser(toNode), requestType, (string)socialRequest["created_time"]);

						// A request with no sender id, or with type OTHER, cannot be shown or
						// answered, so it is deleted on the server instead of cached.
						if (socialNetworkRequest.from.Id != null && socialNetworkRequest.requestType != TPSocialRequest.RequestType.OTHER)
						{
							CachedRequests[requestType].Add(socialNetworkRequest);
						}
						else
						{
							// Fire-and-forget: deletion errors are only logged, and the fetch
							// callback does not wait for them.
							DeleteRequest(socialNetworkRequest);
						}
					}
				}
				else if (requestResult.Error != null)
				{
					this.LogError("error fetching social requests: {0}", requestResult.Error);
				}

				if (callback != null)
					callback(CachedRequests);

			}, new Dictionary<string, string>());
		}

		#endregion

		#region Utils

		private static TPSocialUser ParseUser(JSONNode userJson)
		{
			// Expects picture.data.url. Nodes without a picture still parse through SimpleJSON's
			// lenient indexers, giving null strings.
			return new TPSocialUser((string)userJson["id"], (string)userJson["picture"]["data"]["url"], (string)userJson["name"]);
		}

		private void ClearCache()
		{
			CachedFriends = null;
			CachedRequests = null;
		}
		#endregion

		void ITPAppComponent.Initialize()
		{
			// do nothing
		}

		void ITPAppComponent.Shutdown()
		{
			// Clearing the lists also empties any reference a caller still holds, not just the
			// property.
			if (CachedFriends != null)
			{
				CachedFriends.Clear();
				CachedFriends = null;
			}
			if (CachedRequests != null)
			{
				CachedRequests.Clear();
				CachedRequests = null;
			}		
		}

		void ITPAppComponent.NotifyAppPause()
		{
			// do nothing
		}	

		void ITPAppComponent.NotifyAppResume()
		{
			// do nothing
		}

		void ITPAppComponent.NotifyGotFocus()
		{
			// do nothing
		}

		void ITPAppComponent.NotifyLostFocus()
		{
			// do nothing
		}

		void ITPAppComponent.ForcePersist()
		{
			// do nothing
		}

		/// <summary>
		/// Reports as initialized because Initialize does no work.
		/// </summary>
		bool ITPAppComponent.Initialized()
		{
			return true;
		}
	}
}
