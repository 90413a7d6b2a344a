/*
 * Builds an IAPStore for a chosen store type, resolving the store's Unity IAP name, its verifier
 * URL and the StandardPurchasingModule instance to use. SetStoreType must be called before Build,
 * or Build throws InvalidOperationException. Both private properties switch on the same stored
 * type, so the name, URL and module always describe one store.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace FendaDex.Shop.Internal
{
    class IAPStoreBuilder
    {
        private static readonly string CLASS_NAME = typeof(IAPStoreBuilder).Name;

        private const string GOOGLE_VERIFIER_URL = "https://iap-verifier.example/iapverifier/google";
        private const string APPLE_VERIFIER_URL = "https://iap-verifier.example/iapverifier/apple";

        /// <summary>
        /// Nullable so that Build can tell when no store type has been set.
        /// </summary>
        private Store? storeType;

        public IAPStoreBuilder() { }

        private string verifierUrl
        {
            get
            {
                // Only Apple and Google have a verifier. Amazon and any other store get an empty
                // URL, which makes ValidatePurchase treat their purchases as valid without a
                // server check.
                switch (storeType)
                {
                    case Store.apple:
                        return APPLE_VERIFIER_URL;
                    case Store.google:
                        return GOOGLE_VERIFIER_URL;
                    default:
                        return string.Empty;
                }
            }
        }

        private string storeName
        {
            get
            {
                // Any store other than Apple, Amazon or Google gets an empty name.
                switch (storeType)
                {
                    case Store.apple:
                        return AppleAppStore.Name;
                    case Store.amazon:
                        return AmazonApps.Name;
                    case Store.google:
                        return GooglePlay.Name;
                    default:
                        return string.Empty;
                }
            }
        }

        public void SetStoreType(Store storeType)
        {
            this.storeType = storeType;
        }

        public IAPStore Build()
        {
            if (!storeType.HasValue)
            {
                throw new InvalidOperationException(string.Format("[{0}] must set up store type before building a store", CLASS_NAME));
            }

            var purchasingModule = GetPurchasingModule(storeType.Value);
            return new IAPStore(storeName, storeType.Value, purchasingModule, verifierUrl);
        }

        private IPurchasingModule GetPurchasingModule(Store storeType)
        {
            // Amazon needs the standard module pointed at the Amazon app store; every other store
            // uses the default instance.
            switch (storeType)
            {
                case Store.amazon:
                    return UnityEngine.Purchasing.StandardPurchasingModule.Instance(UnityEngine.Purchasing.AndroidStore.AmazonAppStore);
                default:
                    return UnityEngine.Purchasing.StandardPurchasingModule.Instance();
            }
        }
    }
}
