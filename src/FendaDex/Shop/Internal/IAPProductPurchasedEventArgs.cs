/*
 * Carries a bought product's name for PurchaseSucceeded and whether it came from restoring earlier
 * purchases rather than a new buy.
 */
namespace FendaDex.Shop.Internal
{
    internal class IAPProductPurchasedEventArgs : System.EventArgs
    {
        public IAPProductPurchasedEventArgs(string productName, bool productFromRestore)
        {
            ProductName = productName;
            ProductFromRestore = productFromRestore;
        }

        public string ProductName { get; private set; }
        public bool ProductFromRestore { get; private set; }
    }
}
