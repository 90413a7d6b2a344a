/*
 * Opens the social popups through ScreenManager by fixed string ids and attaches their show, hide
 * or cancel handlers. A single instance is reached through instance. The getter creates a
 * GameObject with this component when none exists, and Awake registers the component through the
 * setter, which keeps the first one and logs an error for any later one. Each Show method asserts
 * the popup came back and returns it, so callers can add their own handlers.
 */
using System;
using Valroren.Social;
using Valroren.RemoteConfig;
using FendaDex;
using UnityEngine;

namespace Valroren.ScreenFlow
{
    public class FacebookScreenFlow : MonoBehaviour
    {
        private static FacebookScreenFlow _instance;

        public static FacebookScreenFlow instance
        {
            get
            {
                // AddComponent runs Awake at once, which already sets _instance through the
                // setter; the assignment here then stores the same component.
                if (_instance == null)
                {
                    GameObject TPTouchLocker = new GameObject("FacebookScreenFlow");
                    _instance = TPTouchLocker.AddComponent<FacebookScreenFlow>();
                    FenleLix.Assert(_instance != null, "FacebookScreenFlow: is null!");
                }

                return _instance;
            }
            set
            {
                // A second component's Awake lands here and leaves the first one in place; the
                // extra GameObject is not destroyed.
                if (_instance != null)
                {
                    FenleLix.LogError("FacebookScreenFlow: Should not create another instance");
                    return;
                }
               
                _instance = value;
            }
        }
     

        #region Facebook Connect Reward Popup

        public FacebookConnectRewardPopup ShowFacebookConnectRewardPopup()
        {
            var fbConnectRewardPopup =
                ScreenManager.instance.ShowPopup<FacebookConnectRewardPopup>(FB_CONNECT_REWARD_POPUP_ID);
            FenleLix.Assert(fbConnectRewardPopup != null,
                "FacebookScreenFlow: facebook Connect Reward popup is null!");

            // Cancelling only hides the popup.
            fbConnectRewardPopup.OnCancel += () =>
            {
                fbConnectRewardPopup.Hide();
            };

			return fbConnectRewardPopup;
        }

        #endregion

        #region Facebook Connect Reward Feedback Popup

        public TPScreenBase ShowFacebookConnectRewardFeedbackPopup()
        {
            TPScreenBase fbConnectRewardFeedbackPopup =
                ScreenManager.instance.ShowPopup(FB_CONNECT_REWARD_FEEDBACK_POPUP_ID);
            FenleLix.Assert(fbConnectRewardFeedbackPopup != null,
                "MapScreenFlowController: could not instantiate facebookConnectRewardFeedbackPopup!");

			// Filled on show, so the coins parameter takes the reward configured in remote config
			// at that moment; it is skipped if the popup has no LocalizationParamsManager.
			fbConnectRewardFeedbackPopup.OnShow += () =>
            {
                var locParams = fbConnectRewardFeedbackPopup.GetComponentInChildren<I2.Loc.LocalizationParamsManager>();
                if (locParams != null)
                    locParams.SetParameterValue("coins", ValrorenEconomyRemoteConfig.GetFacebookConnectRewardRemoteConfig().scReward.ToString());
            };

            return fbConnectRewardFeedbackPopup;
        }

        #endregion

        #region Facebook Not Connected Popup
		
        /// <summary>
        /// hidingAction runs after the popup is hidden; RefillLivesPopUp passes one that reopens
        /// the lives popup.
        /// </summary>
        public TPScreenBase ShowFacebookNotConnectedPopup(Action hidingAction = null)
        {
            TPScreenBase fbNotConnectedPopup =
                ScreenManager.instance.ShowPopup(FB_NOT_CONNECTED_POPUP_ID);
            FenleLix.Assert(fbNotConnectedPopup != null,
                "FacebookScreenFlow: facebook Not Connected popup is null!");

			fbNotConnectedPopup.OnHide += () =>
			{
				if (hidingAction != null)
				{ 
                    hidingAction();
				}
			};

            return fbNotConnectedPopup;
        }

        #endregion

		#region Facebook Lives Inbox PopUp

		public CityBuilding.FacebookLivesInboxPopup ShowFacebookLivesInboxPopup()
        {
            var fbLivesInvitePopup =
                ScreenManager.instance.ShowPopup<CityBuilding.FacebookLivesInboxPopup>(FB_LIVES_INBOX_POPUP_ID);
            FenleLix.Assert(fbLivesInvitePopup != null,
                           "FacebookScreenFlow: facebook Lives Inbox popup is null!");
            return fbLivesInvitePopup;
        }

        #endregion

        #region Facebook Ask Lives Popup

        public CityBuilding.FacebookAskLivesPopup ShowFacebookAskLivesPopup()
        {
            var fbLivesPopup =
                ScreenManager.instance.ShowPopup<CityBuilding.FacebookAskLivesPopup>(FB_ASK_LIVES_POPUP_ID);
            FenleLix.Assert(fbLivesPopup != null,
                "FacebookScreenFlow: facebook Ask Lives popup is null!");
            return fbLivesPopup;
        }
		#endregion
		#region Facebook Lives Overflow Banner

		public TPScreenBase ShowFacebookLivesOverflowBanner()
        {
            var fbLivesPopup =
                ScreenManager.instance.ShowPopup(FB_LIVES_OVERFLOW_BANNER_ID);
            FenleLix.Assert(fbLivesPopup != null,
                "FacebookScreenFlow: facebook Lives Overflow banner is null!");
            return fbLivesPopup;
        }

        #endregion

		private void Init()
        {
            instance = this;
        }

        private void Awake()
        {
            Init();
        }

        public const string FB_CONNECT_REWARD_POPUP_ID = "fbConnectRewardPopup";
        public const string FB_CONNECT_REWARD_FEEDBACK_POPUP_ID = "fbConnectRewardFeedbackPopup";
        public const string FB_NOT_CONNECTED_POPUP_ID = "fbNotConnectedPopup";
        public const string FB_INVITE_FRIENDS_POPUP_ID = "fbInviteFriendsPopup";
        public const string FB_LIVES_INBOX_POPUP_ID = "fbLivesInboxPopup";
        public const string FB_ASK_LIVES_POPUP_ID = "fbAskLivesPopup";
        public const string FB_LIVES_OVERFLOW_BANNER_ID = "fbLivesOverflowBanner";
    }
}
