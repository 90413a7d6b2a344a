/*
 * Asset created from the editor menu, holding product entries that ShopManager loads from a TPShop
 * folder under Resources.
 */
using UnityEngine;


namespace FendaDex.Shop
{
    [CreateAssetMenu(fileName = "ProductConfig", menuName = "TPConfigs/TPProductConfig")]
    public class TPProductConfig : ScriptableObject
    {
        public TPProductConfigEntry[] products;
    }
}
