/*
 * Fakes a store behind the same component interface as the real manager. Every app-component hook
 * is empty, and Initialized reports true at once. PurchaseFailed is declared but never raised, so
 * failure paths cannot be exercised with it.
 */
using System;
using FendaDex.Shop.Internal;

namespace FendaDex.Shop
{
    using System.Collections.Generic;

    /// <summary>
    /// Test-build store: every purchase succeeds after a delay, nothing is ever charged, and
    /// restore has nothing to restore and reports success.
    /// </summary>
    internal class DummyIAPManager : IIAPManagerComponent
    {
#pragma warning disable CS0067
        public event EventHandler<IAPProductPurchasedEventArgs> PurchaseSucceeded;
        public event EventHandler<IAPProductPurchaseFailedEventArgs> PurchaseFailed;
#pragma warning restore CS0067

        private bool hasPurchaseInProgress;
        private TPStopWatch purchaseTimer;

        public string GetProductLocalizedPrice(TPProduct product)
        {
            // Same text for every product.
            return "Test$ 13.37";
        }

        public void RestorePurchases(Action<bool> callback)
        {
            // Calls back synchronously, before returning.
            callback(true);
        }

        public void BuyProduct(string productName)
        {
            // The subscriber check runs when the 2-second delay ends, so handlers added in the
            // meantime still receive the event. The product is reported as a new purchase, not a
            // restore.
            FenviZo.RunWithDelay(2.0f, () => {
                if (PurchaseSucceeded != null)
                {
                    PurchaseSucceeded(this, new IAPProductPurchasedEventArgs(productName, false));
                }
            });
        }

        public void InitializeProducts(IEnumerable<TPProductProtected> products)
        {
        }

        void ITPAppComponent.Initialize()
        {
        }

        void ITPAppComponent.Shutdown()
        {
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            return true;
        }
    }
}
