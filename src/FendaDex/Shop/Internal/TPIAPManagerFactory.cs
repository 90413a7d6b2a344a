/*
 * Picks the purchase backend: TPDummyIAPManager when build info enables dummy IAP or the game runs
 * in the Unity editor, otherwise FendaDexIAPManager.
 */
using UnityEngine;

namespace FendaDex.Shop.Internal
{
    internal static class TPIAPManagerFactory
    {
        public static IIAPManagerComponent Create()
        {
            var shouldUseDummyIAP = TPBuildInfo.GetBuildInfo().dummyIAP || Application.isEditor;

            if (shouldUseDummyIAP)
            {
                return new TPDummyIAPManager();
            }

            return new FendaDexIAPManager();
        }
    }    
}
