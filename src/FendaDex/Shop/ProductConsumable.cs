/*
 * Consumable shop product: it can always be purchased and registers with Unity IAP as Consumable,
 * so AlreadyOwnsProduct never blocks buying it again.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace FendaDex.Shop
{
    class ProductConsumable : TPProductProtected
    {
        internal ProductConsumable(TPProductConfigEntry config, int purchaseCount) : base(config, purchaseCount) { }

        protected override bool IsPurchasableImplementation()
        {
            return true;
        }

        internal override UnityEngine.Purchasing.ProductType StoreProductType()
        {
            return UnityEngine.Purchasing.ProductType.Consumable;
        }
    }
}
