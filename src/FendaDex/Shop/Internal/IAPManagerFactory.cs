/*
 * Chooses the store: the dummy store in the editor or when build info sets dummyIAP, otherwise the
 * Unity IAP manager with the given analytics.
 */
namespace FendaDex.Shop.Internal
{
    using UnityEngine.Purchasing;
    using UnityEngine;

    internal static class IAPManagerFactory
    {
        public static IIAPManagerComponent Create(IShopAnalytics shopAnalytics)
        {
            var dummyStore = TPBuildInfo.GetBuildInfo().dummyIAP || Application.isEditor;
            if (dummyStore)
            {
                return new DummyIAPManager();
            }
            return new UnityIAPManager(shopAnalytics);
        }
    }
}
