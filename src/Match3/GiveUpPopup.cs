using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Opened by the back key during a level: continue (button, close or back key) resumes play,
    /// give up ends the level. gaveUp tells which one closed it.
    /// </summary>
    public class GiveUpPopup : PopupBase
    {
        public Button continueButton;
        public Button giveUpButton;

        public bool gaveUp { get; private set; }

        public event Action OnContinue;
        public event Action OnGiveUp;

        protected override void Awake()
        {
            base.Awake();
            if (continueButton != null)
            {
                continueButton.onClick.AddListener(Continue);
            }

            if (giveUpButton != null)
            {
                giveUpButton.onClick.AddListener(GiveUp);
            }

            OnBackKey += Continue;
        }

        public void Continue()
        {
            if (OnContinue != null)
            {
                OnContinue();
            }
            else
            {
                HidePopUp();
            }
        }

        public void GiveUp()
        {
            gaveUp = true;
            if (OnGiveUp != null)
            {
                OnGiveUp();
            }
            else
            {
                HidePopUp();
            }
        }
    }
}
