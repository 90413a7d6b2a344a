/*
 * Stands in for the real IAP manager. Each BuyProduct call reports success two seconds later, the
 * price is a fixed string, and restore, product setup and the component lifecycle do nothing.
 */
using System;
using System.Collections.Generic;
using FendaDex;
using UnityEngine.Purchasing;

namespace FendaDex.Shop
{
    /// <summary>
    /// Dummy IAP Manager for testing purposes only, this class will mock IAP operations
    /// </summary>
    class TPDummyIAPManager : IIAPManagerComponent
    {
        bool hasPurchaseInProgress;
        TPStopWatch purchaseTimer;

        #region Public Methods

        public event EventHandler<FendaDex.Shop.Internal.IAPProductPurchasedEventArgs> PurchaseSucceeded;

        /// <summary>
        /// Handlers are discarded, so subscribing has no effect and failure is never raised.
        /// </summary>
        public event EventHandler<FendaDex.Shop.Internal.IAPProductPurchaseFailedEventArgs> PurchaseFailed
        {
            add { }
            remove { }
        }

        public string GetProductLocalizedPrice(TPProduct product)
        {
            // Returns the same text for every product.
            return "Obnolia$ 13.37";
        }

        public void RestorePurchases(Action<bool> callback)
        {
        }

        public void BuyProduct(string productName)
        {
            // There are no checks and no lock, so each call schedules its own success event,
            // reported as not coming from a restore.
            FenviZo.RunWithDelay(2.0f, () =>
            {
                if (PurchaseSucceeded != null)
                {
                    PurchaseSucceeded(this, new FendaDex.Shop.Internal.IAPProductPurchasedEventArgs(productName, false));
                }
            });
        }

        public void InitializeProducts(IEnumerable<TPProductProtected> products)
        {

        }

        #endregion Public Methods

        #region ITPAppComponent implementation
        void ITPAppComponent.Initialize() { }

        void ITPAppComponent.Shutdown() { }

        void ITPAppComponent.NotifyAppPause() { }

        void ITPAppComponent.NotifyAppResume() { }

        void ITPAppComponent.NotifyGotFocus() { }

        void ITPAppComponent.NotifyLostFocus() { }

        void ITPAppComponent.ForcePersist() { }

        bool ITPAppComponent.Initialized()
        {
            // Always reports ready.
            return true;
        }

        #endregion
    }
}
