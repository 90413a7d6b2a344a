/*
 * Builds the product catalogue from Resources assets, tracks how many times each product was
 * bought and turns confirmed store purchases into credits. Initialize subscribes to the IAP
 * manager's success and failure events, then loads saved purchase counts. It creates one product
 * object for each distinct configured name and hands the products to the IAP manager. Credit
 * purchases are carried out by the product itself. IAP purchases keep a single pending callback
 * until the IAP manager reports success or failure. A delivered IAP product adds credits,
 * increments and saves its count, asks the credits manager to persist and raises IAPFinishedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using FendaDex.ConfigsAndSetup;
using FendaDex.Persistence;
using FendaDex.Shop.Internal;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FendaDex.Shop
{
    /// <summary>
    /// Handles products (purchasable items) of the game. Each product is defined through its
    /// ProductConfig, which can be specified through the Unity editor. A TPProduct always has a related
    /// instance on the store (iOS Store or Google Play). When the store confirms that a transaction of
    /// a particular product was made, the ShopManager reads from its configuration what the player
    /// should receive (such as coins, or any other kind of currency).
    /// Also note that this class provides limited product management features. It's not intended to
    /// be used for full server driven store management.
    /// </summary>
    internal class TPShopManager : IShop, ITPAppComponent
    {
        #region Private variables
        const string PRODUCTS_CONFIGS_PATH = "TPShop";
        const string PERSISTENT_PURCHASE_COUNT = "_TPProductCount";

        /// <summary>
        /// Keyed by configured product name; created on the first load and emptied on Shutdown.
        /// </summary>
        Dictionary<string, TPProductProtected> productsByName;

        /// <summary>
        /// Purchase counts by product name, saved under PERSISTENT_PURCHASE_COUNT; replaced with
        /// the saved copy when products load.
        /// </summary>
        Dictionary<string, int> productPurchaseCount = new Dictionary<string, int>();

        readonly IIAPManager iapManager;
        readonly ICredits creditsManager;


        public enum PurchaseAttemptedEventType
        {
            Success = 0,
            NotPurchasable = 1,
            NotEnoughCurrency = 2,
        }

        internal delegate void PurchaseAttemptedEventHandler(TPProductProtected product, PurchaseAttemptedEventType eventType);

        /// <summary>
        /// Static, so subscribers hear attempts from every instance; OnPurchaseAttempted raises it.
        /// </summary>
        internal static event PurchaseAttemptedEventHandler PurchaseAttemptedEvent;

        /// <summary>
        /// Non-null while an IAP purchase waits for its result; RunCallback invokes it and clears
        /// it.
        /// </summary>
        private IAPPurchaseCompleted buyCallback;

        internal delegate void IAPFinishedEventHandler(TPProduct product, IAPFinishedArgs iapArgs);

        internal event IAPFinishedEventHandler IAPFinishedEvent;
        #endregion
        
        /* Don't track this property in analytics, it is not member of the public interface but a
        concrete implementation detail. */
        [Obsolete("Use TalriDor.Shop instead.")]
        public static IShop Instance => TalriDor.Shop;
        
        #region Init

        TPShopManager(IIAPManager iapManager, ICredits creditsManager)
        {
            Extensions.ThrowIfNull(iapManager, "iapManager");
            Extensions.ThrowIfNull(creditsManager, "creditsManager");
            
            this.creditsManager = creditsManager;
            this.iapManager = iapManager;
        }

        internal static TPShopManager Create(IIAPManager iapManager, ICredits credits)
        {
            return new TPShopManager(iapManager, credits);
        }

        internal static void OnPurchaseAttempted(TPProductProtected product, PurchaseAttemptedEventType eventType)
        {
            if (PurchaseAttemptedEvent != null)
            {
                PurchaseAttemptedEvent(product, eventType);
            }
        }

        #endregion

        #region IShop Implementation

        public IEnumerable<TPProduct> Products
        {
            // Products are stored as TPProductProtected and exposed as TPProduct.
            get { return this.productsByName.Values.Cast<TPProduct>(); }
        }

        public IEnumerable<TPProduct> AvailableProducts
        {
            get
            {
                // The split on IsPurchasable is evaluated again each time the sequence is
                // enumerated.
                return this.productsByName.Values
                           .Where(product => product.IsPurchasable)
                           .Cast<TPProduct>();
            }
        }

        public IEnumerable<TPProduct> UnavailableProducts
        {
            get
            {
                return this.productsByName.Values
                           .Where(product => product.IsPurchasable == false)
                           .Cast<TPProduct>();
            }
        }

        public TPProduct GetProduct(string name)
        {
            return GetTPProduct(name);
        }

        public bool BuyWithCredits(TPProduct product, TPProduct.TPProductPrice paymentMethod)
        {
            // The cast throws InvalidCastException for a TPProduct that is not a
            // TPProductProtected.
            var tPProduct = (TPProductProtected)product;
            // The product performs the credit payment itself; the count is incremented and saved
            // only when it reports success.
            var purchaseWasSuccessful = tPProduct.BuyWithCredits(paymentMethod);
            if (purchaseWasSuccessful)
            {
                this.IncrementPurchaseCount(tPProduct);
            }
            return purchaseWasSuccessful;
        }

        public void BuyWithIAP(TPProduct product, IAPPurchaseCompleted callback)
        {
            TPProductProtected tpProduct = (TPProductProtected)product;
            
            // Only one IAP purchase may wait for its result at a time; a second call before the
            // first completes throws.
            if (this.buyCallback != null)
            {
                throw new InvalidOperationException("Cannot buy a product with an ongoing purchase");
            }

            this.buyCallback = callback;
            // The result arrives later through the PurchaseSucceeded or PurchaseFailed handlers,
            // which call RunCallback.
            iapManager.BuyProduct(tpProduct.Name);
        }

        public IPromise RestorePurchases()
        {
            // Adapts the IAP manager's boolean callback to a promise: true resolves it, and false
            // rejects it with a fixed message.
            var promise = new Promise();
            iapManager.RestorePurchases(
                success =>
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

        
        
        #endregion

        #region Helpers

        TPProductProtected GetTPProduct(string name)
        {
            TPProductProtected product;
            // Returns null for an unknown name rather than throwing.
            productsByName.TryGetValue(name, out product);
            return product;
        }
        
        private void SaveCounter(string productName, int purchaseCount)
        {
            // Each count change is written to storage at once.
            productPurchaseCount[productName] = purchaseCount;
            Save();
        }
        
        #endregion

        #region Other members

        private void InitializeProducts()
        {
            // Counts load before the configuration because each product is created with its saved
            // count.
            this.LoadProductPurchaseCount();
            this.LoadProductConfiguration();
            this.iapManager.InitializeProducts(productsByName.Values);
        }
        
        /// <summary>
        /// Loads all ProductConfig instances from the PRODUCTS_CONFIGS_PATH directory,
        /// and build the local products based on that configuration plus the current 
        /// amount of purchases for each product.
        /// </summary>
        private void LoadProductConfiguration()
        {
            EnsureProductsListIsInitialized();

            var productConfigs = Resources.LoadAll<TPProductConfig>(PRODUCTS_CONFIGS_PATH);
            foreach (var productConfig in productConfigs)
            {
                foreach (var productConfigEntry in productConfig.products)
                {
                    // When a name repeats within or across assets, the first entry loaded is kept
                    // and later ones are skipped with a warning.
                    if (productsByName.ContainsKey(productConfigEntry.Name))
                    {
                        FenleLix.LogWarning("Repeated item name");
                        continue;
                    }

                    var productPurchaseCount = this.GetProductPurchaseCount(productConfigEntry);
                    TPProductProtected product = CreateProduct(productConfigEntry, productPurchaseCount);
                    this.AddProduct(product);
                }
            }

            ValidateProducts();
        }

        void AddProduct(TPProductProtected product)
        {
            if (product == null)
                return;
            
            this.productsByName.Add(product.Name, product);
        }

        int GetProductPurchaseCount(TPProductConfigEntry productConfigEntry)
        {
            // A product with no saved count starts at zero and gets an entry, so the next Save
            // includes it.
            if (!this.productPurchaseCount.ContainsKey(productConfigEntry.Name))
            {
                this.productPurchaseCount.Add(productConfigEntry.Name, 0);
            }

            int count = this.productPurchaseCount[productConfigEntry.Name];
            return count;
        }

        void EnsureProductsListIsInitialized()
        {
            if (this.productsByName == null)
            {
                this.productsByName = new Dictionary<string, TPProductProtected>();
            }
        }

        void ValidateProducts()
        {
            if (this.productsByName.Keys.Count == 0)
                FenleLix.LogError(
                    "When using the Product Manager must have at least one product configuration at Resources/TPShop.");
        }

        private static TPProductProtected CreateProduct(TPProductConfigEntry productConfigEntry, int count)
        {
            TPProductProtected product = null;
            switch (productConfigEntry.productType)
            {
                case TPProductConfigEntry.TPProductType.TPConsumable:
                    product = new TPProductConsumable(productConfigEntry, count);
                    break;

                case TPProductConfigEntry.TPProductType.TPNonConsumable:
                    product = new TPProductNonConsumable(productConfigEntry, count);
                    break;

                default:
                    FenleLix.LogError("Invalid Product Type loaded");
                    break;
            }

            return product;
        }

        void Save()
        {
            // Uses the shared TPObjectSerializer.Instance rather than an injected serializer.
            TPObjectSerializer.Instance.SerializeAndSave(PERSISTENT_PURCHASE_COUNT, this.productPurchaseCount);
        }

        void LoadProductPurchaseCount()
        {
            this.productPurchaseCount = TPObjectSerializer.Instance.LoadAndDeserialize<Dictionary<string, int>>(PERSISTENT_PURCHASE_COUNT);
        }

        private void IncrementPurchaseCount(TPProduct tpProduct)
        {
            tpProduct.IncrementCounter();
            this.SaveCounter(tpProduct.Name, tpProduct.PurchaseCount);
        }

        void IapManagerOnPurchaseSucceeded(object sender, IAPProductPurchasedEventArgs args)
        {
            var purchasedProduct = this.GetTPProduct(args.ProductName);
            if (purchasedProduct == null)
            {
                // A product name outside the catalogue is logged and skipped, and the method
                // returns before RunCallback.
                var purchaseMethod = args.ProductFromRestore ? "restored" : "purchased";
                this.LogError("The {0} product {1} is not registered and will be skipped", purchaseMethod, args.ProductName);
                return;
            }
            
            this.DeliverIapProduct(purchasedProduct, args.ProductFromRestore);
            // Success is reported after DeliverIapProduct returns, including when it skipped a
            // repeated restoration.
            this.RunCallback(true);
        }

        void IapManagerOnPurchaseFailed(object sender, IAPProductPurchaseFailedEventArgs args)
        {
            this.RunCallback(false, args.FailReason);
        }

        void RunCallback(bool succeeded, PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
        {
            // Purchase events that arrive with no pending callback end here after delivery.
            if (this.buyCallback == null)
            {
                return;
            }
            
            this.buyCallback(succeeded, failureReason);
            this.buyCallback = null;          
        }

        void DeliverIapProduct(TPProductProtected product, bool productFromRestore)
        {
            // A restored non-consumable that was already bought at least once is not delivered
            // again. Consumable restores and first restores of non-consumables still deliver.
            if (productFromRestore && product.StoreProductType() != ProductType.Consumable &&
                product.PurchaseCount > 0)
            {
                this.LogWarning("Ignoring product {0} restoration because it was already processed {1} times", product.Name, product.PurchaseCount);
                return;
            }

            var valuesToAdd = product.CreditsToReceive;
            // Bonus credits are added only for new purchases, not for restorations.
            if (productFromRestore == false)
            {
                valuesToAdd = ShopUtils.ConcatCredits(valuesToAdd, product.BonusToReceive);
            }
            
            this.creditsManager.AddCredits(valuesToAdd, product.Name);
            // IncrementPurchaseCount also saves the counts, and the credits manager is asked to
            // persist now instead of waiting for its delayed save.
            this.IncrementPurchaseCount(product);
            this.creditsManager.ForcePersist();
            this.Log("Product {0} {1} successfully.", product.Name, productFromRestore ? "restored" : "purchased");
            // Pushes iap finished event.
            this.OnIAPFinished(product, true);
        }        

        void OnIAPFinished(TPProduct product, bool succeeded)
        {
            if (this.IAPFinishedEvent != null)
            {
                this.IAPFinishedEvent(product, new IAPFinishedArgs(succeeded));
            }
        }
        #endregion

        #region ITPAppComponent Implementation

        void ITPAppComponent.Initialize()
        {
            iapManager.PurchaseSucceeded += IapManagerOnPurchaseSucceeded;
            iapManager.PurchaseFailed += IapManagerOnPurchaseFailed;

            InitializeProducts();
        }

        void ITPAppComponent.Shutdown()
        {
            // Counts are saved before the dictionaries are cleared; clearing first would lose
            // them.
            Save();
            
            productsByName.Clear();
            productPurchaseCount.Clear();
            
            iapManager.PurchaseSucceeded -= IapManagerOnPurchaseSucceeded;
            iapManager.PurchaseFailed -= IapManagerOnPurchaseFailed;
        }

        /// <summary>
        /// Purchase counts are also saved on pause and on ForcePersist; focus changes do not save
        /// them.
        /// </summary>
        void ITPAppComponent.NotifyAppPause()
        {
            this.Save();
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
            this.Save();
        }

        /// <summary>
        /// Reports initialized even before Initialize has run.
        /// </summary>
        bool ITPAppComponent.Initialized() => true;
        #endregion
    }
}
