/*
 * Awake wires the two buttons to Confirm and Cancel after the base popup setup. Neither handler
 * calls HidePopUp, so closing is left to whoever listens to the events.
 */
using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Asks whether to leave the game: confirm raises OnConfirm, cancel raises OnCancel.
    /// </summary>
    public class QuitGamePopup : PopupBase
    {
        public Button confirmButton;
        public Button cancelButton;

        public event Action OnConfirm;
        public event Action OnCancel;

        protected override void Awake()
        {
            base.Awake();
            // Both buttons are used without a null check, so each must be assigned in the prefab.
            confirmButton.onClick.AddListener(Confirm);
            cancelButton.onClick.AddListener(Cancel);
        }

        public void Confirm()
        {
            if (OnConfirm != null)
            {
                OnConfirm();
            }
        }

        public void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel();
            }
        }
    }
}
