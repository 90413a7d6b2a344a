/*
 * In-app purchase manager: InitializeProducts registers products, and BuyProduct returns nothing,
 * so its results come back through the PurchaseSucceeded and PurchaseFailed events.
 * RestorePurchases reports a boolean through its callback, and localized prices are looked up per
 * product.
 */
using System;
using System.Collections.Generic;
using FendaDex.Shop.Internal;

namespace FendaDex.Shop
{
    internal interface IIAPManager
    {
        event EventHandler<IAPProductPurchasedEventArgs> PurchaseSucceeded;
        event EventHandler<IAPProductPurchaseFailedEventArgs> PurchaseFailed;
        string GetProductLocalizedPrice(TPProduct product);
        void RestorePurchases(Action<bool> callback);
        void BuyProduct(string productName);
        void InitializeProducts(IEnumerable<TPProductProtected> products);
    }
}
