/*
 * Callback for a finished purchase; failureReason uses Unity IAP's PurchaseFailureReason.
 */
using UnityEngine.Purchasing;

namespace FendaDex.Shop.Internal
{
    public delegate void IAPPurchaseCompleted(bool succeeded, PurchaseFailureReason failureReason);
}
