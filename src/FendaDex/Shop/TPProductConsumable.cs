/*
 * Marks a product as a consumable store item that is purchasable every time it is checked, however
 * often it has been bought.
 */
using UnityEngine.Purchasing;
using FendaDex;

namespace FendaDex.Shop
{
    /// <summary>
    /// Represents a consumable product
    /// </summary>
    class TPProductConsumable : TPProductProtected
    {
        internal TPProductConsumable(TPProductConfigEntry config, int purchaseCount) : base(config, purchaseCount) {}

        protected override bool IsPurchasableImplementation()
        {
            return true;
        }

        internal override ProductType StoreProductType()
        {
            return ProductType.Consumable;
        }
    }
}
