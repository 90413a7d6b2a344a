/*
 * Describes the target store: its Unity IAP name, store type, purchasing module and verifier URL.
 * IAPStoreBuilder creates it, and only the constructor sets the values. An empty URL means
 * purchases skip server validation.
 */
using System;

using UnityEngine.Purchasing.Extension;

namespace FendaDex.Shop.Internal
{
    class IAPStore
    {
        public string StoreName { get; private set; }
        public IPurchasingModule PurchasingModule { get; private set; }
        public string IAPVerificationServerUrl { get; private set; }
        public Store Type { get; private set; }

        public IAPStore(string storeName, Store storeType, IPurchasingModule purchasingModule, string iapVerificationServerUrl)
        {
            this.StoreName = storeName;
            this.PurchasingModule = purchasingModule;
            this.IAPVerificationServerUrl = iapVerificationServerUrl;
            this.Type = storeType;
        }
    }
}
