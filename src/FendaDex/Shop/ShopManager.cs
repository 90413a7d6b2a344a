/*
 * Runs the shop: loads the product catalogue, keeps per-product purchase counts on disk, and
 * handles purchases paid with credits or through the store. Initialize must run before any product
 * access. It subscribes to the IAP manager's outcome events, loads saved counts, builds products
 * from TPProductConfig assets and hands them to the IAP manager. A store purchase stores one
 * pending callback, and RunCallback answers and clears it when a success or failure event arrives.
 * Successful deliveries grant credits, raise the purchase count, persist both and raise
 * IAPFinishedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using FendaDex.Persistence;
using FendaDex.Shop.Internal;
using UnityEngine;
using UnityEngine.Purchasing;
using FendaDex.DataStructures;

namespace FendaDex.Shop
{
    internal class ShopManager : IShop, ITPAppComponent
    {
        private const string PRODUCTS_CONFIGS_PATH = "TPShop";

        /// <summary>
        /// Stays null until LoadProductConfiguration runs, so Products, AvailableProducts,
        /// UnavailableProducts and GetProduct throw if used before Initialize.
        /// </summary>
        private Dictionary<string, TPProductProtected> productsByName;
        /// <summary>
        /// Counts keyed by product name. Loading replaces the whole dictionary, and Save writes all
        /// of it.
        /// </summary>
        private Dictionary<string, int> productPurchaseCount = new Dictionary<string, int>();
        private const string PERSISTENT_PURCHASE_COUNT = "_TPProductCount";
        private readonly IIAPManager iapManager;
        private readonly ICredits creditsManager;

        /// <summary>
        /// The single pending store purchase. While it is non-null, BuyWithIAP throws. RunCallback
        /// invokes it once and resets it.
        /// </summary>
        private IAPPurchaseCompleted buyCallback;

        private ShopManager(IIAPManager iapManager, ICredits creditsManager)
        {
            Extensions.ThrowIfNull(iapManager, "iapManager");
            Extensions.ThrowIfNull(creditsManager, "creditsManager");

            this.creditsManager = creditsManager;
            this.iapManager = iapManager;
        }
        
        [Obsolete("Use TalriDor.Shop instead.")]
        public static IShop Instance => TalriDor.Shop;

        public enum PurchaseAttemptedEventType
        {
            Success,
            NotPurchasable,
            NotEnoughCurrency
        }

        internal delegate void PurchaseAttemptedEventHandler(TPProductProtected product, PurchaseAttemptedEventType eventType);

        /// <summary>
        /// Static, so subscribers hear from every instance, and Shutdown leaves their handlers
        /// attached.
        /// </summary>
        internal static event PurchaseAttemptedEventHandler PurchaseAttemptedEvent;

        internal static ShopManager Create(IIAPManager iapManager, ICredits credits)
        {
            return new ShopManager(iapManager, credits);
        }

        internal static void OnPurchaseAttempted(TPProductProtected product, PurchaseAttemptedEventType eventType)
        {
            PurchaseAttemptedEvent?.Invoke(product, eventType);
        }

        internal delegate void IAPFinishedEventHandler(TPProduct product, IAPFinishedArgs iapArgs);

        /// <summary>
        /// The shown code raises this only from DeliverIapProduct, with success set to true.
        /// </summary>
        internal event IAPFinishedEventHandler IAPFinishedEvent;

        /// <summary>
        /// Products from the product catalog.
        /// </summary>
        public IEnumerable<TPProduct> Products => productsByName.Values.Cast<TPProduct>();

        /// <summary>
        /// Only includes <see cref="TPProduct"/>s that are available to <see cref="BuyWithCredits(TPProduct, TPProduct.TPProductPrice)"/>.
        /// </summary>
        public IEnumerable<TPProduct> AvailableProducts => productsByName.Values.Where(product => product.IsPurchasable).Cast<TPProduct>();

        /// <summary>
        /// Only includes <see cref="TPProduct"/>s that are not available to <see cref="BuyWithCredits(TPProduct, TPProduct.TPProductPrice)"/>.
        /// </summary>
        public IEnumerable<TPProduct> UnavailableProducts => productsByName.Values.Where(product => !product.IsPurchasable).Cast<TPProduct>();

        public TPProduct GetProduct(string name)
        {
            return GetTPProduct(name);
        }

        /// <summary>
        /// The cast throws InvalidCastException for products not created by this shop. The count is
        /// raised and saved only when the product reports a successful credit purchase.
        /// </summary>
        public bool BuyWithCredits(TPProduct product, TPProduct.TPProductPrice paymentMethod)
        {
            TPProductProtected product_ = (TPProductProtected) product;
            var result = product_.BuyWithCredits(paymentMethod);
            if (result) IncrementPurchaseCount(product_);
            return result;
        }

        /// <summary>
        /// The callback is stored before BuyProduct is called, so an outcome event raised during
        /// that call still finds it.
        /// </summary>
        public void BuyWithIAP(TPProduct product, IAPPurchaseCompleted callback)
        {
            TPProductProtected product_ = (TPProductProtected) product;
            if (buyCallback != null) throw new InvalidOperationException("Cannot buy a product with an ongoing purchase");

            buyCallback = callback;
            iapManager.BuyProduct(product_.Name);
        }

        /// <summary>
        /// Wraps the IAP manager's callback-based restore in a promise that resolves on success and
        /// rejects with "Restore failed" otherwise.
        /// </summary>
        public IPromise RestorePurchases()
        {
            Promise promise = new Promise();
            iapManager.RestorePurchases(success =>
            {
                if (success)
                {
                    promise.Resolve();
                }
                else
                {
                    promise.Reject("Restore failed");
                }
            });
            return promise;
        }

        private TPProductProtected GetTPProduct(string name)
        {
            // A name that is not in the catalogue gives null rather than an exception.
            productsByName.TryGetValue(name, out var product);
            return product;
        }

        /// <summary>
        /// Each change is written to storage at once, so a crash after a purchase does not lose the
        /// count.
        /// </summary>
        private void SaveCounter(string productName, int purchaseCount)
        {
            productPurchaseCount[productName] = purchaseCount;
            Save();
        }

        /// <summary>
        /// Counts must be loaded before the configuration, because each product is built with its
        /// stored count. The IAP manager receives the finished catalogue last.
        /// </summary>
        private void InitializeProducts()
        {
            LoadProductPurchaseCount();
            LoadProductConfiguration();
            iapManager.InitializeProducts(productsByName.Values);
        }

        private void LoadProductConfiguration()
        {
            EnsureProductsListIsInitialized();

            TPProductConfig[] configsToLoad = Resources.LoadAll<TPProductConfig>(PRODUCTS_CONFIGS_PATH);
            foreach (var configToLoad in configsToLoad)
            {
                foreach (var product in configToLoad.products)
                {
                    // The first entry with a name wins. Later duplicates, in the order
                    // Resources.LoadAll returns them, are logged and dropped.
                    if (productsByName.ContainsKey(product.Name))
                    {
                        FenleLix.LogWarning("Repeated item name");
                    }
                    else
                    {
                        var count = GetProductPurchaseCount(product);
                        TPProductProtected item = CreateProduct(product, count);
                        AddProduct(item);
                    }
                }
            }

            ValidateProducts();
        }

        /// <summary>
        /// CreateProduct returns null for an unknown product type, so such entries never reach the
        /// catalogue.
        /// </summary>
        private void AddProduct(TPProductProtected product)
        {
            if (product != null)
            {
                productsByName.Add(product.Name, product);
            }
        }

        /// <summary>
        /// Registers 0 for names never bought, so the next Save writes an entry for every catalogue
        /// product.
        /// </summary>
        private int GetProductPurchaseCount(TPProductConfigEntry productConfigEntry)
        {
            if (!productPurchaseCount.ContainsKey(productConfigEntry.Name))
                productPurchaseCount.Add(productConfigEntry.Name, 0);
            
            var count = productPurchaseCount[productConfigEntry.Name];
            return count;
        }
        private void EnsureProductsListIsInitialized()
        {
            if (productsByName == null)
            {
                productsByName = new Dictionary<string, TPProductProtected>();
            }
        }
        private void ValidateProducts()
        {
            // Only logs, and initialization goes on with an empty catalogue.
            if (productsByName.Keys.Count == 0)
            {
                FenleLix.LogError("When using the Product Manager must have at least one product configuration at Resources/TPShop.");
            }
        }

        /// <summary>
        /// Consumable and non-consumable entries map to their own product classes. Any other type
        /// logs an error and yields null.
        /// </summary>
        private static TPProductProtected CreateProduct(TPProductConfigEntry productConfigEntry, int count)
        {
            TPProductProtected item = null;
            switch (productConfigEntry.productType)
            {
                case TPProductConfigEntry.TPProductType.TPConsumable:
                    item = new ProductConsumable(productConfigEntry, count);
                    break;
                case TPProductConfigEntry.TPProductType.TPNonConsumable:
                    item = new ProductNonConsumable(productConfigEntry, count);
                    break;
                default:
                    FenleLix.LogError("Invalid Product Type loaded");
                    break;
            }
            return item;
        }
        
        private void Save()
        {
            TPObjectSerializer.Instance.SerializeAndSave(PERSISTENT_PURCHASE_COUNT, productPurchaseCount);
        }

        private void LoadProductPurchaseCount()
        {
            // The whole dictionary is replaced by the loaded one, dropping anything held in
            // memory; a first run with nothing saved starts from an empty record.
            productPurchaseCount = TPObjectSerializer.Instance.LoadAndDeserialize<Dictionary<string, int>>(PERSISTENT_PURCHASE_COUNT) ?? new Dictionary<string, int>();
        }

        /// <summary>
        /// The product holds the live counter. The dictionary copies it and is saved on every
        /// increment.
        /// </summary>
        private void IncrementPurchaseCount(TPProduct tpProduct)
        {
            tpProduct.IncrementCounter();
            SaveCounter(tpProduct.Name, tpProduct.PurchaseCount);
        }

        private void IapManagerOnPurchaseSucceeded(object sender, IAPProductPurchasedEventArgs args)
        {
            TPProductProtected product = GetTPProduct(args.ProductName);
            // Store events for names not in the catalogue deliver nothing; a pending purchase is
            // answered as failed so that the next purchase may start.
            if (product == null)
            {
                var consumptionType = args.ProductFromRestore ? "restored" : "purchased";
                this.LogError("The {0} product {1} is not registered and will be skipped", consumptionType, args.ProductName);
                RunCallback(false, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            DeliverIapProduct(product, args.ProductFromRestore);
            RunCallback(true);
        }

        private void IapManagerOnPurchaseFailed(object sender, IAPProductPurchaseFailedEventArgs args)
        {
            RunCallback(false, args.FailReason);
        }

        private void RunCallback(bool succeeded, PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
        {
            // Null when no BuyWithIAP call is pending, for example during a restore. The outcome
            // is then only delivered or logged.
            if (buyCallback == null) return;

            buyCallback(succeeded, failureReason);
            // Cleared after the call so that the next BuyWithIAP can start.
            buyCallback = null;
        }

        private void DeliverIapProduct(TPProductProtected product, bool productFromRestore)
        {
            // Restores of a store product that is not consumable are delivered only while its
            // count is 0. With a count of 1, a repeated restore grants nothing. Consumable
            // restores are always delivered.
            if (productFromRestore && product.StoreProductType() != ProductType.Consumable &&
                product.PurchaseCount > 0)
            {
                this.LogWarning("Ignoring product {0} restoration because it was already processed {1} times",
                    product.Name, product.PurchaseCount);
                return;
            }

            var creditsToReceive = product.CreditsToReceive;

            // Bonus credits come only with fresh purchases. Credits {gold:100} with bonus
            // {gold:20} give 120 when purchased but 100 when restored.
            if (!productFromRestore)
                creditsToReceive = ShopUtils.ConcatCredits(creditsToReceive, product.BonusToReceive);

            creditsManager.AddCredits(creditsToReceive, product.Name);

            IncrementPurchaseCount(product);

            // Credits are persisted right after they are granted. The purchase count was already
            // saved by IncrementPurchaseCount.
            creditsManager.ForcePersist();
            this.Log("Product {0} {1} successfully.", product.Name, !productFromRestore ? "purchased" : "restored");
            OnIAPFinished(product, true);
        }

        private void OnIAPFinished(TPProduct product, bool succeeded)
        {
            IAPFinishedEvent?.Invoke(product, new IAPFinishedArgs(succeeded));
        }

        /// <summary>
        /// Handlers are attached before the products load, and the Initialized check reports true
        /// whether or not this has run.
        /// </summary>
        void ITPAppComponent.Initialize()
        {
            iapManager.PurchaseSucceeded += IapManagerOnPurchaseSucceeded;
            iapManager.PurchaseFailed += IapManagerOnPurchaseFailed;
            InitializeProducts();
        }

        void ITPAppComponent.Shutdown()
        {
            // Counts are saved before the dictionaries are cleared, so clearing does not lose
            // them. Afterwards productsByName is empty but not null.
            Save();
            productsByName.Clear();
            productPurchaseCount.Clear();
            iapManager.PurchaseSucceeded -= IapManagerOnPurchaseSucceeded;
            iapManager.PurchaseFailed -= IapManagerOnPurchaseFailed;
        }

        /// <summary>
        /// Saves counts when the app pauses, since the process may be ended while paused.
        /// </summary>
        void ITPAppComponent.NotifyAppPause()
        {
            Save();
        }

        void ITPAppComponent.NotifyAppResume()
        {

        }

        void ITPAppComponent.NotifyGotFocus()
        {

        }

        void ITPAppComponent.NotifyLostFocus()
        {

        }

        void ITPAppComponent.ForcePersist()
        {
            Save();
        }

        bool ITPAppComponent.Initialized()
        {
            return true;
        }
    }
}
