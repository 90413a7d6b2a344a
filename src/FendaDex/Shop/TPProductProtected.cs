/*
 * Base for shop products used inside the shop code. It exposes the store id and the store product
 * type needed for real-money purchases and implements buying with in-game credits. BuyWithCredits
 * throws for an unknown payment method. If the balance is short, it logs each price credit as
 * missing and reports NotEnoughCurrency. If the balance is enough but the product is not
 * purchasable, it reports NotPurchasable. Otherwise it exchanges the price for the product's
 * credits plus bonus and reports Success. It returns true only in that last case.
 */
namespace FendaDex.Shop
{
    using UnityEngine;
    using System;
    using UnityEngine.Purchasing;
    using Internal;

    [System.Serializable]
    internal abstract class TPProductProtected : TPProduct
    {
        /// <summary>
        /// Static and set outside this class; it must be assigned before a purchase fails for lack
        /// of credits, or the logging call throws NullReferenceException.
        /// </summary>
        public static IShopAnalytics shopAnalytics;

        internal abstract ProductType StoreProductType();

        protected TPProductProtected(TPProductConfigEntry config, int purchaseCount) : base(config, purchaseCount)
        {
        }

        internal string StoreIdentification => StoreId;

        /// <summary>
        /// Purchase this product with credits.
        /// </summary>
        internal bool BuyWithCredits(TPProduct.TPProductPrice method)
        {
            if (!PaymentExists(method))
            {
                // Error feedback
                throw new Exception("[TPProduct]: Such payment do not exist.");
            }

            // Balance is checked on the payment the exchange spends,
            // GetPaymentMethod(method).
            if (TalriDor.Credits.PlayerHasCredits(GetPaymentMethod(method)))
            {
                // The balance is checked before IsPurchasable, so a product that cannot be bought
                // and is also unaffordable reports NotEnoughCurrency.
                if (IsPurchasable)
                {
                    // ExchangeCredits refuses only a balance too low, which was ruled out above, so
                    // its result needs no check.
                    TalriDor.Credits.ExchangeCredits(GetPaymentMethod(method), ShopUtils.ConcatCredits(creditsToReceive, bonusToReceive), Name);
                    ShopManager.OnPurchaseAttempted(this, ShopManager.PurchaseAttemptedEventType.Success);
                    return true;
                }

                ShopManager.OnPurchaseAttempted(this, ShopManager.PurchaseAttemptedEventType.NotPurchasable);
            }
            else
            {
                // One id groups all missing-credit logs of this attempt. Example: a price of Gold
                // 50 and Gems 2 with Gold 30 held logs two entries, one per price credit,
                // including Gems even if enough of it is held.
                var transactionID = SyriVik.GenerateUniqueString();
                foreach (var credit in GetPaymentMethod(method))
                {
                    shopAnalytics.LogNoCurrency(transactionID, credit.Key, TalriDor.Credits.GetCreditValue(credit.Key), credit.Value, Name);
                }

                ShopManager.OnPurchaseAttempted(this, ShopManager.PurchaseAttemptedEventType.NotEnoughCurrency);
            }

            return false;
        }
    }
}
