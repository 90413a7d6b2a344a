/*
 * Carries whether a purchase transaction succeeded; the value is fixed when the object is
 * constructed.
 */
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace FendaDex.Shop
{
    class IAPFinishedArgs
    {
        public IAPFinishedArgs(bool succeeded)
        {
            TransactionSucceeded = succeeded;
        }

        public bool TransactionSucceeded { get; private set; }
    }
}
