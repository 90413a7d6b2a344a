/*
 * Serializable configuration for one shop product: its type, name, payment options, rewards,
 * required subscriptions and store identifiers. The nested store info picks the identifier for the
 * store this build targets and falls back to a default id.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using UnityEngine;

namespace FendaDex.Shop
{
    [System.Serializable]
    public class TPProductConfigEntry
    {
        public enum TPProductType
        {
            TPConsumable = 0,
            TPNonConsumable = 1
        }

        [Serializable]
        public class TPProductConfigStoreInfo
        {
            public string DefaultStoreID;

            public string AppleStoreID;
            public string AmazonStoreID;
            public string GoogleStoreID;

            /// <summary>
            /// Returns the id for the current store, or DefaultStoreID when that id is null or
            /// empty or when the store is not Apple, Amazon or Google. For example, on a Google
            /// build with an empty GoogleStoreID, DefaultStoreID is returned.
            /// </summary>
            public string GetStoreID()
            {
                string storeId = NativeStoreID();
                return string.IsNullOrEmpty(storeId) ? DefaultStoreID : storeId;
            }

            private string NativeStoreID()
            {
                switch (TPBuildInfo.GetCurrentStore())
                {
                    case Store.amazon:
                        return AmazonStoreID;
                    case Store.google:
                        return GoogleStoreID;
                    case Store.apple:
                        return AppleStoreID;
                }

                return string.Empty;
            }
        }

        public TPProductType     productType;
        public string                   Name;
        public List<TPCreditBundle>     paymentMethods = new List<TPCreditBundle>();
        public bool                     hidden;

        public bool isIap;

        public List<TPSerialCredit>     creditsToReceive = new List<TPSerialCredit>();
        public List<TPSerialCredit>     bonusToReceive = new List<TPSerialCredit>();
        public List<string>             requiredSubscriptions = new List<string>();

        public bool                     unfolded; // Config tool only variable to remember gui state

        /// <summary>
        /// Initialized inline so that GetStoreID can be called even on an entry whose store info
        /// was never filled in.
        /// </summary>
        public TPProductConfigStoreInfo storeInfo = new TPProductConfigStoreInfo();
        public bool                     specificStoreInfo;
    }

}
