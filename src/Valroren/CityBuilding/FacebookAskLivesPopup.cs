/*
 * Sends a Facebook lives request: Awake wires the ask button, and AskForLives builds a localized
 * title and a message with the player's name in place of the name tag, asks friends through
 * TalriDor.Social with the lives object id and request data, then hides the popup.
 */
using FendaDex;
using Match3;
using UnityEngine.UI;
using Valroren.Social;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// Asks Facebook friends for lives: the ask button sends a lives request through
    /// TalriDor.Social, then hides.
    /// </summary>
    public class FacebookAskLivesPopup : PopupBase
    {
        public const string LIVES_REQUEST_DATA = "lives";

        public Button askButton;

        protected override void Awake()
        {
            base.Awake();
            askButton.onClick.AddListener(AskForLives);
        }

        public void AskForLives()
        {
            string title = I2.Loc.LocalizationManager.GetTermTranslation(FacebookConstants.API_ACCEPT_TITLE_LOCALE_KEY);
            string message = I2.Loc.LocalizationManager.GetTermTranslation(FacebookConstants.API_ACCEPT_DESCRIPTION_LOCALE_KEY)
                .Replace(FacebookConstants.PLAYER_NAME_TAG, PlayerStatus.GetPlayerName());

            TalriDor.Social.AskForGift(message, FacebookConstants.LIVES_OBJECT_ID, LIVES_REQUEST_DATA, title, success =>
            {
                // Hides whatever the outcome, since success is not checked.
                HidePopUp();
            });
        }
    }
}
