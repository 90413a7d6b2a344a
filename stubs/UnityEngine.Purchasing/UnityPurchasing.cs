// Stand-in for Unity Purchasing (UnityEngine.Purchasing): an UNPAID store (every purchase declined) with a test-only approval hook;
// the prices come from its price list, prices.json beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame: OnInitialized with the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.ToList();
            Engine.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StandInStore(listener, products);
                listener.OnInitialized(store, store);
            });
        }
    }

    public class ConfigurationBuilder
    {
        readonly string storeName;
        internal readonly List<Product> products = new List<Product>();

        ConfigurationBuilder(string storeName)
        {
            this.storeName = storeName;
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            var module = first as StandardPurchasingModule;
            return new ConfigurationBuilder(module != null ? module.storeName : null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var definition = new ProductDefinition(id, storeIDs.StoreSpecificId(storeName) ?? id, type);
            products.Add(new Product(definition, PriceOf(definition.storeSpecificId)));
            return this;
        }

        /// <summary>The store's price of a product from the price list (by store-specific id:
        /// {localizedPriceString, localizedPrice, isoCurrencyCode}); a product it does not list has no price.</summary>
        static ProductMetadata PriceOf(string storeSpecificId)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "UnityEngine.Purchasing", "prices.json");
            using (var list = JsonDocument.Parse(File.ReadAllText(path)))
            {
                if (!list.RootElement.TryGetProperty(storeSpecificId, out var price))
                {
                    return new ProductMetadata(string.Empty, 0m, string.Empty);
                }
                return new ProductMetadata(price.GetProperty("localizedPriceString").GetString(),
                    price.GetProperty("localizedPrice").GetDecimal(), price.GetProperty("isoCurrencyCode").GetString());
            }
        }
    }

    /// <summary>A product's id in each store, filled by a collection initializer.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> storeIdByStore = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                storeIdByStore.Add(new KeyValuePair<string, string>(store, id));
            }
        }

        /// <summary>The id given for this store, else the first id given, else null.</summary>
        internal string StoreSpecificId(string store)
        {
            foreach (var entry in storeIdByStore)
            {
                if (entry.Key == store)
                {
                    return entry.Value;
                }
            }
            return storeIdByStore.Count > 0 ? storeIdByStore[0].Value : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeIdByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public enum AndroidStore
    {
        AmazonAppStore,
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonApps";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        internal readonly string storeName;

        StandardPurchasingModule(string storeName)
        {
            this.storeName = storeName;
        }

        /// <summary>The module of the platform's own store.</summary>
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule(null);
        }

        public static StandardPurchasingModule Instance(AndroidStore store)
        {
            return new StandardPurchasingModule(AmazonApps.Name);
        }

        /// <summary>
        /// TEST HOOK, for tests only: the store approves the pending purchase of this product (one the
        /// store has not answered yet) or else the next one, handing the listener ProcessPurchase with this
        /// receipt. Nothing else ever makes a purchase succeed; each call approves one purchase.
        /// </summary>
        public static void TestApprovePurchase(string productId, string receipt)
        {
            StandInStore.approvals.Add(new KeyValuePair<string, string>(productId, receipt));
        }

        /// <summary>TEST HOOK, for tests only: while set, the store leaves purchases unanswered (a store that hangs).</summary>
        public static bool TestHoldPurchases { get; set; }
    }

    /// <summary>The store behind the controller: lists the products, declines payment and restores what a test approved.</summary>
    sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly List<KeyValuePair<string, string>> approvals = new List<KeyValuePair<string, string>>();

        readonly IStoreListener listener;
        readonly List<Product> listed;

        internal StandInStore(IStoreListener listener, List<Product> products)
        {
            this.listener = listener;
            this.listed = products;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        /// <summary>Answers on the next frame: OnPurchaseFailed(PaymentDeclined) unless a test approved it.</summary>
        public void InitiatePurchase(Product product)
        {
            if (StandardPurchasingModule.TestHoldPurchases)
            {
                return;
            }
            Engine.Post(() =>
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                int approval = approvals.FindIndex(a => a.Key == product.definition.id);
                if (approval < 0)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = approvals[approval].Value;
                approvals.RemoveAt(approval);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>On the next frame re-delivers through ProcessPurchase each one-time (non-consumable) product
        /// this store holds as bought (only purchases a test approved), then answers true: the restore finished,
        /// also when there was nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Post(() =>
            {
                foreach (var product in listed.Where(p => p.definition.type == ProductType.NonConsumable && p.hasReceipt))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                callback(true);
            });
        }
    }
}
