/*
 * Awake wires the two buttons. Connect then either feeds OnLogIn a success result directly, when
 * already logged in, or registers OnLogIn with FacebookManager before starting a login. OnLogIn
 * queues the follow-up popup on OnHide and then hides this one, so the next popup opens only after
 * this popup raises OnHide.
 */
using System;
using FendaDex;
using Match3;
using UnityEngine.UI;
using Valroren.RemoteConfig;
using Valroren.ScreenFlow;

namespace Valroren.Social
{
    /// <summary>
    /// Offers soft currency for connecting Facebook. Connect logs in; on success the remote
    /// config's scReward is granted and the feedback popup follows, else the not-connected
    /// popup. Cancel raises OnCancel.
    /// </summary>
    public class FacebookConnectRewardPopup : PopupBase
    {
        public const string FACEBOOK_CONNECT_REWARD_SOURCE = "kFacebookConnectReward";

        public Button connectButton;
        public Button cancelButton;

        public event Action OnCancel;

        protected override void Awake()
        {
            base.Awake();
            connectButton.onClick.AddListener(Connect);
            cancelButton.onClick.AddListener(Cancel);
        }

        public void Connect()
        {
            var facebookManager = FacebookManager.instance;
            if (facebookManager.IsLoggedIn())
            {
                OnLogIn(new FacebookLogInOutResult(true, string.Empty));
                return;
            }

            facebookManager.AddLogInListener(OnLogIn);
            facebookManager.Login();
        }

        public void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }
        }

        private void OnLogIn(FacebookLogInOutResult result)
        {
            // Unregisters first so that later logins started elsewhere no longer reach this popup;
            // FacebookManager calls listeners from a copy, so removing during the call is fine.
            FacebookManager.instance.RemoveLogInListener(OnLogIn);
            if (result.success)
            {
                PlayerStatus.IncrementSC(ValrorenEconomyRemoteConfig.GetFacebookConnectRewardRemoteConfig().scReward, FACEBOOK_CONNECT_REWARD_SOURCE);
                // The lambda runs when OnHide is raised, not now.
                OnHide += () => FacebookScreenFlow.instance.ShowFacebookConnectRewardFeedbackPopup();
            }
            else
            {
                OnHide += () => FacebookScreenFlow.instance.ShowFacebookNotConnectedPopup();
            }

            HidePopUp();
        }
    }
}
