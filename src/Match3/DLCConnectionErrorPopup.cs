using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Shown when a story download fails; the retry button runs OnRetry.
    /// </summary>
    public class DLCConnectionErrorPopup : PopupBase
    {
        public Button retryButton;

        public Action OnRetry;

        protected override void Awake()
        {
            base.Awake();
            retryButton.onClick.AddListener(Retry);
        }

        public void Retry()
        {
            if (OnRetry != null)
            {
                OnRetry();
            }
        }
    }
}
