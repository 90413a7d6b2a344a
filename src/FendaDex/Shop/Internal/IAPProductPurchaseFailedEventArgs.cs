/*
 * Carries the product name and Unity IAP failure reason for a PurchaseFailed event; both are fixed
 * at construction.
 */
using UnityEngine.Purchasing;

namespace FendaDex.Shop.Internal
{
    internal class IAPProductPurchaseFailedEventArgs : System.EventArgs
    {
        public IAPProductPurchaseFailedEventArgs(string productName, PurchaseFailureReason reason)
        {
            ProductName = productName;
            FailReason = reason;
        }

        public string ProductName { get; private set; }
        public PurchaseFailureReason FailReason { get; private set; }
    }
}
