/*
 * Awake routes the accept and decline buttons to Accept and Decline once the base setup has run.
 * Each handler raises its event only when someone has subscribed, and neither one hides the popup.
 */
using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Offers a rewarded video: accept raises OnAccept, decline raises OnDecline.
    /// </summary>
    public class RewardedVideoPopup : PopupBase
    {
        public Button acceptButton;
        public Button declineButton;

        public event Action OnAccept;
        public event Action OnDecline;

        protected override void Awake()
        {
            base.Awake();
            // Neither button is checked for null, so both must be assigned.
            acceptButton.onClick.AddListener(Accept);
            declineButton.onClick.AddListener(Decline);
        }

        public void Accept()
        {
            if (OnAccept != null)
            {
                OnAccept();
            }
        }

        public void Decline()
        {
            if (OnDecline != null)
            {
                OnDecline();
            }
        }
    }
}
