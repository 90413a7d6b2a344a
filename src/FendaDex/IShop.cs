using System.Collections.Generic;

namespace FendaDex
{
    public interface IShop
    {
        /// <summary>
        /// Gets the full products list.
        /// </summary>
        /// <value>The products.</value>
        IEnumerable<TPProduct> Products { get; }

        /// <summary>
        /// Gets the available products list.
        /// </summary>
        /// <value>The available products.</value>
        IEnumerable<TPProduct> AvailableProducts { get; }

        /// <summary>
        /// Gets the unavailable products list.
        /// </summary>
        /// <value>The unavailable products.</value>
        IEnumerable<TPProduct> UnavailableProducts { get; }

        /// <summary>
        /// Process purchase for the specified product.
        /// </summary>
        /// <param name="product">Product to purchase.</param>
        /// <param name="paymentMethod">价格</param>
        bool BuyWithCredits(TPProduct product, TPProduct.TPProductPrice paymentMethod);

        /// <summary>
        /// Unlike BuyWithCredits, this returns nothing, and the outcome is not in the return value
        /// but comes through callback. Code right after this call cannot assume the purchase
        /// happened. RestorePurchases reports through a promise instead.
        /// </summary>
        void BuyWithIAP(TPProduct product, Shop.Internal.IAPPurchaseCompleted callback);

        /// <summary>
        /// Gets the specified product.
        /// </summary>
        /// <param name="name">Name.</param>
        TPProduct GetProduct(string name);

        /// <summary>
        /// Restore purchases.
        /// </summary>
        RSG.IPromise RestorePurchases();
    }
}
