/*
 * Runs in-app purchases through Unity IAP. InitializeProducts registers the IAP products with the
 * store module built in Initialize, and the store's OnInitialized callback supplies the controller
 * and extensions that the purchase calls check for. BuyProduct vets the request, takes a purchase
 * lock (touch lock, fresh transaction id, 60-second timeout) and starts the store purchase. The
 * store answers through ProcessPurchase or OnPurchaseFailed; both release the lock and raise
 * PurchaseSucceeded or PurchaseFailed. ProcessPurchase then checks the receipt against the store's
 * verification server when there is one. A non-empty currentTransactionId is the shared state that
 * marks a purchase in progress and tells fresh purchases apart from restored ones.
 */
using System;
using System.Collections.Generic;
using FendaDex;
using UnityEngine;
using FendaDex.Shop.Internal;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using System.Text;

namespace FendaDex.Shop.Internal
{
    class FendaDexIAPManager : IStoreListener, IIAPManagerComponent
    {
        static readonly string CLASS_NAME = typeof(FendaDexIAPManager).Name;
        /// <summary>
        /// Failure reasons that come from the user's own choice. FailPurchase logs these at normal
        /// level and logs every other reason as an error.
        /// </summary>
        static readonly HashSet<PurchaseFailureReason> NOT_ERROR_FAILURE_REASONS = new HashSet<PurchaseFailureReason>()
        {
             PurchaseFailureReason.PaymentDeclined,
             PurchaseFailureReason.UserCancelled
        };

        IStoreController controller;
        IExtensionProvider extensions;
        TPStopWatch purchaseTimer;
        Action<bool> callback;
        /// <summary>
        /// Empty means no purchase is in progress. StartPurchaseLock sets a new unique id, and
        /// EndPurchaseLock or RestorePurchases clears it.
        /// </summary>
        string currentTransactionId = string.Empty;
        IAPStore iapStore;
        /// <summary>
        /// True in the editor or when the build info asks for a dummy IAP. In this class it only
        /// keeps validated purchases from incrementing the cumulative_purchases user property.
        /// </summary>
        readonly bool useDummyStore;

        bool hasPurchaseInProgress
        {
            get
            {
                return !string.IsNullOrEmpty(currentTransactionId);
            }
        }

        public FendaDexIAPManager()
        {
            useDummyStore = TPBuildInfo.GetBuildInfo().dummyIAP || Application.isEditor;
        }

        /// <summary>
        /// Builds the POST form for the verification server. receiptString is the Unity IAP receipt
        /// JSON, and its Payload holds the store's own receipt; the common fields are env,
        /// productId, packageName and rawStoreReceipt.
        /// </summary>
        static WWWForm GetIAPValidationForm(string productStoreId, string receiptString)
        {
            FenleLix.Log("[TPIAP]: " + receiptString);
            IAPReceipt receipt = JsonFx.Json.JsonReader.Deserialize<IAPReceipt>(receiptString);
            FenleLix.Log("[TPIAP]: " + receipt.ToString());

            WWWForm form = new WWWForm();

            // Debug builds and the editor send env=Development; all other builds send Production.
            string envField = "Production";
            if (Debug.isDebugBuild || Utils.IsUnityEditor)
            {
                envField = "Development";
            }

            envField.ThrowIfNull("envField is null");
            form.AddField("env", envField);

            productStoreId.ThrowIfNull("productStoreId is null");
            form.AddField("productId", productStoreId);

            Application.identifier.ThrowIfNull("Application.identifier");
            form.AddField("packageName", Application.identifier);

            receipt.Payload.ThrowIfNull("receipt.payload");
            form.AddField("rawStoreReceipt", receipt.Payload);

            FenleLix.Log(string.Format("[TPIAPVerifier] rawStoreReceipt = {0}", receipt.Payload));

            Store currentStore = TPBuildInfo.GetCurrentStore();

            switch (currentStore)
            {
                case Store.google:
                    // Google's payload is itself JSON whose json field holds another JSON string,
                    // so it is parsed twice to reach purchaseToken.
                    var receiptObject = SimpleJSON.JSON.Parse(receipt.Payload);
                    var receiptjObject = SimpleJSON.JSON.Parse((string)receiptObject["json"]);
                    form.AddField("purchaseToken", (string)receiptjObject["purchaseToken"]);
                    form.AddField("kind", "iap");
                    break;
                case Store.apple:
                    // Apple gets the payload a second time under appReceipt, in addition to
                    // rawStoreReceipt.
                    form.AddField("appReceipt", receipt.Payload);
                    break;
                // Any other store only gets a log line, and the form goes out without
                // store-specific fields.
                default:
                    FenleLix.Log("Cant generate iap validation form for:" + currentStore);
                    break;
            }

            return form;
        }

        #region Public Methods

        public event EventHandler<FendaDex.Shop.Internal.IAPProductPurchasedEventArgs> PurchaseSucceeded;

        public event EventHandler<FendaDex.Shop.Internal.IAPProductPurchaseFailedEventArgs> PurchaseFailed;

        // Unity Store Events
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string productName = args.purchasedProduct.definition.id;
            // When no BuyProduct lock is held, the product is treated as coming from a restore.
            bool productFromRestore = !hasPurchaseInProgress;
            // The id and the restore flag are captured before EndPurchaseLock clears
            // currentTransactionId. If they were read afterwards, every purchase would look like a
            // restore with an empty transaction id.
            string tpTransactionId = currentTransactionId;

            // Listeners hear of success before the receipt is validated, and the validation that
            // follows does not change that outcome.
            CompletePurchase(productName, productFromRestore);

            EndPurchaseLock();

            ValidatePurchase(args.purchasedProduct, tpTransactionId, productFromRestore, validated =>
            {
                // Only fresh, validated purchases outside the dummy store count toward
                // cumulative_purchases; restores do not.
                if (validated && !useDummyStore && !productFromRestore)
                {
                    TPSingleton<SyriVik>.Instance.IncrementUserProperty("cumulative_purchases", 1);
                }
                FenleLix.Log("[TPIAPManager] product validation result: " + validated);
            });

            // The store is told the purchase is complete at once, without waiting for validation.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Returns the store's localized price string, or "Unavailable" while the store controller
        /// is not yet set.
        /// </summary>
        public string GetProductLocalizedPrice(TPProduct product)
        {
            FenleLix.Log("Get Product Localized Price:" + product.Name);

            ProductMetadata metadata = GetProductMetadata(product);

            if (metadata != null)
            {
                FenleLix.Log(metadata.localizedPriceString);
            }

            return metadata == null ? "Unavailable" : metadata.localizedPriceString;
        }

        public void RestorePurchases(Action<bool> callback)
        {
            // When not initialized, the callback is never invoked.
            if (!IsInitialized())
            {
                FenleLix.LogError("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restoring happens only on the Apple store. Elsewhere the call only logs, and the
            // callback is not invoked.
            if (iapStore.Type == Store.apple)
            {
                // Clearing the id makes each product that the restore delivers to ProcessPurchase
                // count as restored.
                currentTransactionId = string.Empty;

                IAppleExtensions apple = extensions.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(callback);
            }
            else
            {
                FenleLix.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + iapStore.Type);
            }
        }

        /// <summary>
        /// The checks run in order, and the first one that fails raises PurchaseFailed and returns:
        /// not initialized, another purchase pending, non-consumable already owned
        /// (DuplicateTransaction), product id unknown to the store, product not available.
        /// </summary>
        public void BuyProduct(string productName)
        {
            if (!IsInitialized())
            {
                FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, "Cannot buy a product before initialization");
                return;
            }

            if (!CanAttemptToPurchase())
            {
                FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, "There is another purchase in progress");
                return;
            }

            if (AlreadyOwnsProduct(productName))
            {
                FailPurchase(productName, PurchaseFailureReason.DuplicateTransaction);
                return;
            }

            Product product = controller.products.WithID(productName);

            if (product == null)
            {
                string errorMsg = string.Format("Buy[{0}] FAIL. Not purchasing product, product not found", productName);
                FailPurchase(productName, PurchaseFailureReason.ProductUnavailable, errorMsg);
                return;
            }

            if (!product.availableToPurchase)
            {
                string errorMsg = string.Format("Buy[{0}] FAIL. Not purchasing product, product is not available for purchase", productName);
                FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, errorMsg);
                return;
            }

            // The lock must come first because it creates the transaction id that the request
            // analytics here and the later purchase analytics share.
            StartPurchaseLock(productName);
            SendRequestProductAnalytics(product, currentTransactionId);
            controller.InitiatePurchase(product);
        }

        /// <summary>
        /// iapStore comes from ITPAppComponent.Initialize, so that must run before this. Only
        /// products flagged IsIAP are registered, each under its store id for this store's name.
        /// The result arrives later through OnInitialized or OnInitializeFailed.
        /// </summary>
        public void InitializeProducts(IEnumerable<TPProductProtected> products)
        {
            // A call after initialization does nothing, and so does a call on a store with no
            // purchasing module.
            if (IsInitialized())
            {
                return;
            }

            if (iapStore.PurchasingModule == null)
            {
                return;
            }

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(iapStore.PurchasingModule);
            FenleLix.Log("Initializing products");

            foreach (var product in products)
            {
                if (!product.IsIAP)
                {
                    continue;
                }

                builder.AddProduct(product.Name, product.StoreProductType(), new IDs()
                    {
                        { product.StoreIdentification, iapStore.StoreName }
                    });
                FenleLix.Log("Registering product ", product.Name, " with store id ", product.StoreIdentification, "productId", product.Name);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        #endregion Public Methods

        #region IStoreListener

        /// <summary>
        /// IsInitialized becomes true only once both the controller and the extensions are stored
        /// here.
        /// </summary>
        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            FenleLix.Log("Initialized");
        }

        /// <summary>
        /// The failure is only logged. The manager stays uninitialized, so later BuyProduct calls
        /// fail with PurchasingUnavailable.
        /// </summary>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            FenleLix.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        void IStoreListener.OnPurchaseFailed(Product unityProduct, PurchaseFailureReason failureReason)
        {
            string productStoreId = unityProduct.definition.id;
            // The lock is released before listeners hear of the failure, so a handler can start a
            // new purchase right away.
            EndPurchaseLock();
            FailPurchase(productStoreId, failureReason);
        }

        #endregion IStoreListener

        #region Private Methods
        /// <summary>
        /// Picks the store from the build info. The built store supplies the purchasing module,
        /// store name, type and verification URL used elsewhere.
        /// </summary>
        void InitializeStore()
        {
            IAPStoreBuilder iapStoreBuilder = new IAPStoreBuilder();
            iapStoreBuilder.SetStoreType(TPBuildInfo.GetCurrentStore());

            iapStore = iapStoreBuilder.Build();
        }

        void CompletePurchase(string productName, bool productFromRestore)
        {
            OnProcessFinished(productName, true, PurchaseFailureReason.Unknown, productFromRestore);
        }

        bool AlreadyOwnsProduct(string productName)
        {
            Product product = controller.products.WithID(productName);
            // Only a non-consumable with a receipt counts as owned; consumables never count as
            // owned here.
            return product != null && product.definition.type == ProductType.NonConsumable && product.hasReceipt;
        }

        /// <summary>
        /// Raises PurchaseFailed first and then logs. A given errorMessage is logged as an error as
        /// it stands. Otherwise a standard message is built and logged as an error, unless the
        /// reason is a user choice from NOT_ERROR_FAILURE_REASONS.
        /// </summary>
        void FailPurchase(string productName, PurchaseFailureReason reason, string errorMessage = null)
        {
            OnProcessFinished(productName, false, reason);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                FenleLix.LogError(errorMessage);
                return;
            }

            string message = string.Format("[{0}] Purchase of product {1} failed with reason: {2}", CLASS_NAME, productName, reason);

            if (NOT_ERROR_FAILURE_REASONS.Contains(reason))
            {
                FenleLix.Log(message);
            }
            else
            {
                FenleLix.LogError(message);
            }
        }

        /// <summary>
        /// Locks the screen, creates a new transaction id and starts a 60-second timer that fails
        /// the purchase if the store has not answered by then.
        /// </summary>
        void StartPurchaseLock(string productName)
        {
            TPTouchLocker.LockScreen();

            // In a BuyProduct sequence we ALWAYS create another tpTransaction
            currentTransactionId = SyriVik.GenerateUniqueString();

            purchaseTimer = FenviZo.RunWithDelay(60.0f, () =>
            {
                PurchaseLockTimeout(productName);
            });
        }

        void EndPurchaseLock()
        {
            // Does nothing when no purchase is in progress. So when a timeout and a late store
            // reply both arrive, the second call neither unlocks again nor touches the timer.
            if (!hasPurchaseInProgress)
            {
                return;
            }

            TPTouchLocker.UnlockScreen();
            currentTransactionId = string.Empty;

            // This is reached from the timer's own callback through PurchaseLockTimeout as well as
            // from the store replies, hence the IsActive check.
            if (purchaseTimer.IsActive)
            {
                purchaseTimer.Stop();
            }
        }

        void PurchaseLockTimeout(string productName)
        {
            // Keeps a timeout from failing a purchase that the store has already finished or
            // failed.
            if (!hasPurchaseInProgress)
            {
                return;
            }

            EndPurchaseLock();

            string errorMsg = string.Format("[{0}] lock purchase timeout ...", CLASS_NAME);
            FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, errorMsg);
        }

        bool CanAttemptToPurchase()
        {
            return !hasPurchaseInProgress; // we can purchase only once at a time
        }

        /// <summary>
        /// Submits the purchase record with its validity and error flag, and also logs the purchase
        /// through SyriVik, with the store price cast to float for that call.
        /// </summary>
        void SendPurchaseAnalytics(IAPState iapState, Product unityProduct, string tpTransactionId, bool productFromRestore)
        {
            var purchaseData = new TPIAPPurchaseAnalytics(unityProduct.definition.id, unityProduct.metadata.isoCurrencyCode, tpTransactionId, unityProduct.metadata.localizedPrice.ToString(), productFromRestore, iapState.valid, iapState.error);
            purchaseData.Submit();

            TPSingleton<SyriVik>.Instance.LogPurchase(unityProduct.definition.id, (float)unityProduct.metadata.localizedPrice, unityProduct.metadata.isoCurrencyCode, iapState.valid);
        }

        /// <summary>
        /// There are three outcomes. An empty receipt is reported invalid at once and the callback
        /// gets false. A store without a verification URL gets true on a later run through
        /// FenviZo.RunAsync. Otherwise the receipt is posted, and the callback gets the server's
        /// verdict once the request is done.
        /// </summary>
        void ValidatePurchase(Product purchasedProduct, string tpTransactionId, bool productFromRestore, System.Action<bool> callback = null)
        {
            string receipt = purchasedProduct.receipt;
            string productStoreId = purchasedProduct.definition.storeSpecificId;

            if (string.IsNullOrEmpty(receipt))
            {
                IAPState iapState = new IAPState
                {
                    valid = false,
                    error = "Receipt is null or empty"
                };

                FenleLix.LogError("[TPIAPVerifier] Receipt is null or empty");
                SendPurchaseAnalytics(iapState, purchasedProduct, tpTransactionId, productFromRestore);

                if (callback != null)
                {
                    callback(false);
                }

                return;
            }
            else if (string.IsNullOrEmpty(iapStore.IAPVerificationServerUrl))
            {
                FenleLix.LogWarning(string.Format("[{0}] {1} doesn't support iap verification", CLASS_NAME, iapStore.StoreName));
                if (callback != null)
                {
                    FenviZo.RunAsync(() => callback(true));
                }
            }
            else
            {
                WWWForm verifyForm = GetIAPValidationForm(productStoreId, receipt);
                UnityWebRequest www = UnityWebRequest.Post(iapStore.IAPVerificationServerUrl, verifyForm);
                www.Send();

                // Polls until the request finishes, then reads the verdict, reports it to
                // analytics and passes valid to the callback.
                FenviZo.RunWhenCondition(() => www.isDone, () =>
                {
                    IAPState iapState = GetIAPValidationResult(www);
                    SendPurchaseAnalytics(iapState, purchasedProduct, tpTransactionId, productFromRestore);

                    if (callback != null)
                    {
                        callback(iapState.valid);
                    }
                });
            }
        }

        /// <summary>
        /// The body is decoded with Encoding.Default, and a read failure is logged and leaves it
        /// empty. A web error or an empty body gives valid=false with error "true". Otherwise the
        /// JSON body supplies the IAPState and error is set to "false", so error is a text flag,
        /// not a message.
        /// </summary>
        IAPState GetIAPValidationResult(UnityWebRequest www)
        {
            string iapValidationResult = String.Empty;

            try {
                DownloadHandler handler = www.downloadHandler;
                iapValidationResult = Encoding.Default.GetString(handler.data);
            } catch (Exception e) {
                FenleLix.Log("[TPIAPVerifier] Error : Can't get iapValidationResult = " + e.Message);
            }

            bool hasResultMessage = !string.IsNullOrEmpty(iapValidationResult);
            bool validationFailed = WebUtils.HasError(www) || !hasResultMessage;

            IAPState iapState;

            if (validationFailed)
            {
                iapState = new IAPState
                {
                    valid = false,
                    error = "true"
                };

                FenleLix.Log("[TPIAPVerifier] Error : " + iapState.error);
            }
            else
            {
                iapState = JsonFx.Json.JsonReader.Deserialize<IAPState>(iapValidationResult);
                iapState.error = "false";
            }

            return iapState;
        }

        /// <summary>
        /// product must be a TPProductProtected, or the cast throws. Returns null while the store
        /// controller is not yet set.
        /// </summary>
        ProductMetadata GetProductMetadata(TPProduct product)
        {
            if (controller == null)
            {
                return null;
            }

            TPProductProtected productProtected = (TPProductProtected) product;

            // Get the metada from the iap store
            return controller.products.WithID(productProtected.Name).metadata;
        }

        bool IsInitialized()
        {
            return controller != null && extensions != null;
        }

        void SendRequestProductAnalytics(Product unityProduct, string tpTransactionId)
        {
            var requestData = new TPIAPRequestAnalytics(unityProduct.definition.id, unityProduct.metadata.isoCurrencyCode, tpTransactionId, unityProduct.metadata.localizedPrice.ToString());
            requestData.Submit();
        }

        /// <summary>
        /// Raises one of the two events. On success failureReason is ignored, and on failure
        /// productFromRestore is ignored.
        /// </summary>
        void OnProcessFinished(string productName, bool succeeded, PurchaseFailureReason failureReason, bool productFromRestore = false)
        {
            if (succeeded)
            {
                if (PurchaseSucceeded != null)
                {
                    PurchaseSucceeded(this, new FendaDex.Shop.Internal.IAPProductPurchasedEventArgs(productName, productFromRestore));
                }
            }
            else
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(this, new FendaDex.Shop.Internal.IAPProductPurchaseFailedEventArgs(productName, failureReason));
                }
            }
        }
        #endregion Private Methods

        #region ITPAppComponent implementation
        void ITPAppComponent.Initialize()
        {
            // The store is built only while no controller exists, so a call after store
            // initialization leaves iapStore as it is.
            if (controller == null)
            {
                InitializeStore();
            }
        }

        void ITPAppComponent.Shutdown() { }

        void ITPAppComponent.NotifyAppPause() { }

        void ITPAppComponent.NotifyAppResume() { }

        void ITPAppComponent.NotifyGotFocus() { }

        void ITPAppComponent.NotifyLostFocus() { }

        void ITPAppComponent.ForcePersist() { }

        /// <summary>
        /// Reports ready whether or not the store has initialized. Purchases check IsInitialized
        /// instead.
        /// </summary>
        bool ITPAppComponent.Initialized()
        {
            return true;
        }
        #endregion
    }
}
