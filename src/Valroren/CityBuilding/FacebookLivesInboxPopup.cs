/*
 * Shows and answers the player's Facebook lives requests. Awake wires both buttons and starts a
 * fetch. OnRequestsFetched splits the result into gifts received (SEND) and asks from friends
 * (ASKFOR), then refreshes the two counters. ClaimLives and SendLives each take the whole current
 * list and empty it before the social call, so a second press sends nothing, and they refresh the
 * counters when the call answers.
 */
using System.Collections.Generic;
using FendaDex;
using FendaDex.Social;
using Match3;
using UnityEngine.UI;
using Valroren.Social;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The lives inbox: fetches the player's Facebook requests; claiming takes one life per gift
    /// received, sending answers every friend's request for lives.
    /// </summary>
    public class FacebookLivesInboxPopup : PopupBase
    {
        public const string CLAIM_LIVES_SOURCE = "kFacebookLivesGift";

        public Button claimButton;
        public Button sendButton;
        public Text giftsCountText;
        public Text requestsCountText;

        private List<TPSocialRequest> _gifts = new List<TPSocialRequest>();
        private List<TPSocialRequest> _solicitations = new List<TPSocialRequest>();

        protected override void Awake()
        {
            base.Awake();
            claimButton.onClick.AddListener(ClaimLives);
            sendButton.onClick.AddListener(SendLives);
            TalriDor.Social.FetchSocialRequests(OnRequestsFetched);
        }

        public void ClaimLives()
        {
            // Swapping in a new list first means a repeat press while the claim is pending finds
            // it empty and returns. The list is not restored if the claim fails.
            var gifts = _gifts;
            _gifts = new List<TPSocialRequest>();
            if (gifts.Count == 0)
            {
                return;
            }

            TalriDor.Social.ClaimGift(gifts, success =>
            {
                if (success)
                {
                    // One life per claimed gift: three gifts give three lives.
                    LivesManager.instance.IncreaseLives(gifts.Count, CLAIM_LIVES_SOURCE);
                }

                UpdateCounts();
            });
        }

        public void SendLives()
        {
            var solicitations = _solicitations;
            _solicitations = new List<TPSocialRequest>();
            if (solicitations.Count == 0)
            {
                return;
            }

            string title = I2.Loc.LocalizationManager.GetTermTranslation(FacebookConstants.API_SEND_LIVES_TITLE_LOCALE_KEY);
            string message = I2.Loc.LocalizationManager.GetTermTranslation(FacebookConstants.API_SEND_LIVES_DESCRIPTION_LOCALE_KEY)
                .Replace(FacebookConstants.PLAYER_NAME_TAG, PlayerStatus.GetPlayerName());
            TalriDor.Social.AcceptSolicitation(solicitations, message, FacebookConstants.LIVES_OBJECT_ID,
                FacebookAskLivesPopup.LIVES_REQUEST_DATA, title, success => UpdateCounts());
        }

        private void OnRequestsFetched(Dictionary<TPSocialRequest.RequestType, List<TPSocialRequest>> requests)
        {
            List<TPSocialRequest> list;
            // A null result or a missing request type leaves an empty list, so the counter shows
            // 0.
            _gifts = requests != null && requests.TryGetValue(TPSocialRequest.RequestType.SEND, out list) ? list : new List<TPSocialRequest>();
            _solicitations = requests != null && requests.TryGetValue(TPSocialRequest.RequestType.ASKFOR, out list) ? list : new List<TPSocialRequest>();
            UpdateCounts();
        }

        private void UpdateCounts()
        {
            // Unity's null: the callback may arrive after the popup is destroyed, and then its
            // texts are left untouched.
            if (this == null)
            {
                return;
            }

            giftsCountText.text = _gifts.Count.ToString();
            requestsCountText.text = _solicitations.Count.ToString();
        }
    }
}
