/*
 * Non-consumable shop product: it registers with Unity IAP as NonConsumable and is purchasable
 * only while neither AlreadyBought nor AlreadyOwns is true, so it can be bought at most once.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace FendaDex.Shop
{
    class ProductNonConsumable : TPProductProtected
    {
        internal ProductNonConsumable(TPProductConfigEntry config, int purchaseCount) : base(config, purchaseCount) { }

        internal override UnityEngine.Purchasing.ProductType StoreProductType()
        {
            return UnityEngine.Purchasing.ProductType.NonConsumable;
        }

        protected override bool IsPurchasableImplementation()
        {
            return !(AlreadyBought || AlreadyOwns);
        }
    }
}
