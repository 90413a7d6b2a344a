using System;
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex
{
    /// <summary>
    /// Modal popup: a TPScreenBase with a canvas group for its input and an optional close button
    /// that hides it.
    /// </summary>
    public class PopupBase : TPScreenBase
    {
        public Button closeButton;

        protected CanvasGroup _popupCanvasGroup;

        protected virtual void Awake()
        {
            _popupCanvasGroup = GetComponent<CanvasGroup>();
            if (_popupCanvasGroup == null)
            {
                _popupCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        protected virtual void Start()
        {
            Setup();
        }

        /// <summary>
        /// Wires the close button; safe to call more than once.
        /// </summary>
        public void Setup()
        {
            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(HidePopUp);
                closeButton.onClick.AddListener(HidePopUp);
            }
        }

        public void HidePopUp()
        {
            Hide();
        }

        public void SetInteractable(bool interactable)
        {
            _popupCanvasGroup.interactable = interactable;
        }
    }
}
