using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Asks the player's name and form of address (a pronoun term); confirm stores both through
    /// PlayerStatus.SetPlayerName, raises OnConfirm and hides. An empty name is not accepted.
    /// </summary>
    public class EnterYourNamePopUp : PopupBase
    {
        public InputField nameInputField;
        public Button confirmButton;

        public string pronounLocaleKey = PlayerStatus.JUST_PRONOUN_LOCALE_KEY;

        public event Action OnConfirm;

        protected override void Awake()
        {
            base.Awake();
            confirmButton.onClick.AddListener(Confirm);
        }

        public void SelectPronoun(string localeKey)
        {
            pronounLocaleKey = localeKey;
        }

        public void Confirm()
        {
            string playerName = nameInputField.text.Trim();
            if (string.IsNullOrEmpty(playerName))
            {
                return;
            }

            PlayerStatus.SetPlayerName(pronounLocaleKey, playerName);
            if (OnConfirm != null)
            {
                OnConfirm();
            }

            HidePopUp();
        }
    }
}
