/*
 * Marks a product as a non-consumable store item, purchasable only while it is neither already
 * bought nor already owned.
 */
using UnityEngine.Purchasing;

namespace FendaDex.Shop
{
    class TPProductNonConsumable : TPProductProtected
    {
        internal TPProductNonConsumable(TPProductConfigEntry config, int purchaseCount) : base(config, purchaseCount) {}

        internal override ProductType StoreProductType()
        {
            return ProductType.NonConsumable;
        }

        protected override bool IsPurchasableImplementation()
        {
            return !(AlreadyBought || AlreadyOwns);
        }
    }
}
