/*
 * Contract for a social network's login, friends and request system. Login and logout report
 * through the delegates declared here, and the interface also exposes CachedFriends and
 * CachedRequests, with requests grouped by TPSocialRequest.RequestType. Gifts and solicitations
 * are sent, claimed, accepted or deleted as request objects, and most of these actions take an
 * Action<bool> callback.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace FendaDex.Social
{
    /// <summary>
    /// Login reports success, the logged-in user and a message in one call.
    /// </summary>
    public delegate void SocialLoginCallback(bool success, TPLoginUser loggedUser, string message);

    public delegate void SocialLogoutCallback(bool success, string message);
	
    public interface ISocialNetwork
    {
        /// <summary>
        /// Requests grouped by RequestType, with each key holding a list.
        /// </summary>
        Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>> CachedRequests { get; }
        List<TPSocialUser> CachedFriends { get; }
        bool IsAvailable { get; }
        
        bool IsLoggedIn();
        void Login(SocialLoginCallback callback);
        void Logout(SocialLogoutCallback callback);
        void FetchAppConnectionStatus(FetchAppConnectionStatusCallback callback);
        void FetchUserData(string userId, Action<TPSocialUser> callback);

        /// <summary>
        /// Here callback is optional and defaults to null, unlike the gift methods, where it must
        /// be passed.
        /// </summary>
        void AppInvite(string facebookAppLink, string urlImage, Action<bool> callback = null);
        /// <summary>
        /// All four string arguments are marked NotNull; the ToUser variants add an explicit
        /// recipient list, which this one omits.
        /// </summary>
        void SendGift([NotNull] string requestMessage, [NotNull] string objectId, [NotNull] string requestData,
            [NotNull] string requestTitle, Action<bool> callback);
        
        void SendGiftToUser([NotNull] string requestMessage, [NotNull] string objectId, [NotNull] string requestData,
            [NotNull] string requestTitle, List<TPSocialUser> toUsers, Action<bool> callback);
        
        void AskForGift([NotNull] string requestMessage, [NotNull] string objectId, [NotNull] string requestData,
            [NotNull] string requestTitle, Action<bool> callback);

        void AskForGiftToUser([NotNull] string requestMessage, [NotNull] string objectId, [NotNull] string requestData,
            [NotNull] string requestTitle, List<TPSocialUser> toUsers, Action<bool> callback);
        
        /// <summary>
        /// Deleting, claiming and accepting each have single and list overloads, but only
        /// DeleteRequest makes the callback optional.
        /// </summary>
        void DeleteRequest([NotNull] TPSocialRequest request, Action<bool> callback = null);
        void DeleteRequest([NotNull] List<TPSocialRequest> requests, Action<bool> callback = null);
        
        void ClaimGift([NotNull] TPSocialRequest gift, Action<bool> callback);
        void ClaimGift([NotNull] List<TPSocialRequest> gifts, Action<bool> callback);

        /// <summary>
        /// Only the solicitation argument is marked NotNull; message, objectId, data and title are
        /// not, unlike in the gift-sending methods.
        /// </summary>
        void AcceptSolicitation([NotNull] List<TPSocialRequest> solicitations, string message, string objectId, string data, string title, Action<bool> callback);
        void AcceptSolicitation([NotNull] TPSocialRequest solicitation, string message, string objectId, string data, string title, Action<bool> callback);
        
        /// <summary>
        /// FetchFriends takes an optional callback, while GetFriends requires one; both deliver a
        /// list of TPSocialUser.
        /// </summary>
        void FetchFriends(Action<List<TPSocialUser>> callback = null);
        void GetFriends(Action<List<TPSocialUser>> onFriendGetAction);
        /// <summary>
        /// Delivers requests in the same grouped shape as CachedRequests.
        /// </summary>
        void FetchSocialRequests(Action<Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>>> callback = null);
    }
}
