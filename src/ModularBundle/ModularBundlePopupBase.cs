using System;
using FendaDex;
using UnityEngine.UI;

namespace ModularBundle
{
    /// <summary>
    /// A bundle offer popup that tells its opener how it ended, once: bought, cancelled (the offer
    /// stopped while shown) or closed (hidden any other way). The prefab's ButtonMethodCall on the
    /// buy button sends BuyBundle to the popup.
    /// </summary>
    public class ModularBundlePopupBase : PopupBase
    {
        public Button buyButton;

        private Action _onBuy;
        private Action _onCancel;
        private Action _onClose;
        private bool _endReported;

        public void Setup(Action onBuy, Action onCancel, Action onClose)
        {
            _onBuy = onBuy;
            _onCancel = onCancel;
            _onClose = onClose;
            _endReported = false;

            OnHide -= ReportClosed;
            OnHide += ReportClosed;
        }

        protected void ReportBought()
        {
            ReportEnd(_onBuy);
        }

        protected void ReportCancelled()
        {
            ReportEnd(_onCancel);
        }

        private void ReportClosed()
        {
            ReportEnd(_onClose);
        }

        private void ReportEnd(Action callback)
        {
            if (_endReported)
            {
                return;
            }
            _endReported = true;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
