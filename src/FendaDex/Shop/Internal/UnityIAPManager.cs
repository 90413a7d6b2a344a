/*
 * Runs in-app purchases through Unity IAP. It registers IAP products with the store, runs one
 * purchase at a time, reports results through the PurchaseSucceeded and PurchaseFailed events, and
 * checks receipts against a verification server. ITPAppComponent.Initialize must run before
 * InitializeProducts, because it builds the IAPStore that supplies the purchasing module, store
 * name and verifier URL. Unity IAP then calls OnInitialized, and only after that do purchases,
 * restores and price lookups work. From BuyProduct until ProcessPurchase, OnPurchaseFailed or a
 * 60-second timeout, a purchase holds a screen lock and a generated transaction id, and a
 * non-empty id is what marks a purchase as in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using JsonFx.Json;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

using FendaDex.Shop;

namespace FendaDex.Shop.Internal
{
    class UnityIAPManager : IStoreListener, IIAPManagerComponent
    {
        /// <summary>
        /// Set together with extensions in OnInitialized; IsInitialized checks that both are
        /// non-null.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;
        /// <summary>
        /// Started by StartPurchaseLock; it fires PurchaseLockTimeout after 60 seconds unless
        /// EndPurchaseLock stops it first.
        /// </summary>
        private TPStopWatch purchaseTimer;
        /// <summary>
        /// Empty means no purchase is in progress. StartPurchaseLock fills it; EndPurchaseLock and
        /// RestorePurchases clear it. ProcessPurchase uses it to tell a bought product from a
        /// restored one.
        /// </summary>
        private string currentTransactionId = string.Empty;
        private Action<bool> callback;
        /// <summary>
        /// Built by InitializeStore and null until ITPAppComponent.Initialize has run, so
        /// InitializeProducts and ValidatePurchase depend on that call coming first.
        /// </summary>
        private IAPStore iapStore;

        /// <summary>
        /// True in the editor or on dummy-IAP builds. Its only effect is to stop validated
        /// purchases from incrementing the cumulative_purchases user property.
        /// </summary>
        private readonly bool useDummyStore;
        private IShopAnalytics shopAnalytics;

        /// <summary>
        /// Failure reasons caused by the buyer rather than the store. When no custom message is
        /// given, FailPurchase logs these as plain messages instead of errors.
        /// </summary>
        static private readonly HashSet<PurchaseFailureReason> NOT_ERROR_FAILURE_REASONS =
			new HashSet<PurchaseFailureReason>() { PurchaseFailureReason.PaymentDeclined, PurchaseFailureReason.UserCancelled };

        //--------------------

        public UnityIAPManager(IShopAnalytics shopAnalytics)
        {
            useDummyStore = TPBuildInfo.GetBuildInfo().dummyIAP || Application.isEditor;

            this.shopAnalytics = shopAnalytics;
        }

        //--------------------

        static WWWForm GetIAPValidationForm(string productStoreId, string receiptString)
        {
            // Turns a Unity IAP receipt JSON into the POST form for the verifier: the receipt is
            // read into IAPReceipt, and its Payload supplies the store-specific fields. Any
            // exception raised here, from parsing or from the null checks, is caught by
            // ValidatePurchase and counted as an unreadable receipt.
            FenleLix.Log("[{0}]: {1}".FormatInvariant(typeof(UnityIAPManager).Name, receiptString));

            var receipt = JsonFx.Json.JsonReader.Deserialize<IAPReceipt>(receiptString);

			FenleLix.Log("[{0}]: {1}".FormatInvariant(typeof(UnityIAPManager).Name, receipt));

            WWWForm form = new WWWForm();

            // Debug builds and the editor ask the verifier for its development environment; all
            // other builds ask for production.
            var envField = "Production";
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

            FenleLix.Log("[{0}] rawStoreReceipt = {1}".FormatInvariant(typeof(UnityIAPManager).Name, receipt.Payload));

            // The store comes from build info, the same source InitializeStore uses for
            // iapStore.Type.
            Store currentStore = TPBuildInfo.GetCurrentStore();

            switch (currentStore)
            {
                case Store.google:
                    // For Google, the payload is itself JSON, and its json field holds a second
                    // JSON string; the purchaseToken is read from that inner object.
                    var info = SimpleJSON.JSON.Parse(receipt.Payload);
                    var json = SimpleJSON.JSON.Parse(info["json"]);
                    form.AddField("purchaseToken", json["purchaseToken"]);
                    form.AddField("kind", "iap");
                    break;
                case Store.apple:
                    // Apple receives the same payload twice, under appReceipt as well as
                    // rawStoreReceipt.
                    form.AddField("appReceipt", receipt.Payload);
                    break;
                // Stores without a verifier URL never call this method, because ValidatePurchase
                // skips the form for them.
                default:
                    FenleLix.Log("Cant generate iap validation form for:" + currentStore);
                    break;
            }

            return form;
        }

        //--------------------

        #region IIAPManager implementation

        public event EventHandler<IAPProductPurchasedEventArgs> PurchaseSucceeded;
        /// <summary>
        /// Raised synchronously from OnProcessFinished. A success carries whether the product came
        /// from a restore; a failure carries the PurchaseFailureReason.
        /// </summary>
        public event EventHandler<IAPProductPurchaseFailedEventArgs> PurchaseFailed;

        public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Called by Unity IAP for each completed purchase, including restored ones. The
            // restore flag and the transaction id must be read before EndPurchaseLock clears
            // currentTransactionId; otherwise every purchase would look restored and analytics
            // would get an empty id.
            var productName = args.purchasedProduct.definition.id;

            var productFromRestore = !hasPurchaseInProgress;
            var transactionId = currentTransactionId;

            // Success is reported to listeners at once. The validation below only affects
            // analytics and the cumulative_purchases count, never this event.
            CompletePurchase(productName, productFromRestore);
            EndPurchaseLock();

            ValidatePurchase(args.purchasedProduct, transactionId, productFromRestore,  validated =>
            {
                if (validated && !useDummyStore && !productFromRestore)
                {
                    SyriVik.Instance.IncrementUserProperty("cumulative_purchases", 1);
                }

                this.Log("Product validation result: " + validated);
            });

            // Complete tells Unity IAP the purchase is finished, whatever the asynchronous
            // validation later decides.
            return PurchaseProcessingResult.Complete;
        }

        public string GetProductLocalizedPrice(TPProduct product)
        {
            this.Log("Get Product Localized Price:" + (product == null ? "(no product)" : product.Name));

            // Returns Unavailable when the store is not initialized, the product is null, or the
            // store has no product with that name.
            var productMetadata = GetProductMetadata(product);

            if (productMetadata != null)
            {
                this.Log(productMetadata.localizedPriceString);
            }

            return productMetadata == null ? "Unavailable" : productMetadata.localizedPriceString;
        }

        public void RestorePurchases(Action<bool> callback)
        {
            // Only Apple supports restoring here. An uninitialized store, or any store other than
            // Apple, reports false to the callback immediately.
            if (!IsInitialized())
            {
                this.LogError("RestorePurchases FAIL. Not initialized.");
                callback(false);
                return;
            }

            if (iapStore.Type == Store.apple)
            {
                // Clearing the transaction id makes each ProcessPurchase call triggered by the
                // restore count as productFromRestore.
                currentTransactionId = string.Empty;
                var apple = extensions.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(callback);
            }
            else
            {
                this.Log("RestorePurchases FAIL. Not supported on this platform. Current = {0}", iapStore.Type);
                callback(false);
            }
        }

        public void BuyProduct(string productName)
        {
            // The checks run in order, and the first one that fails raises PurchaseFailed and
            // returns; only the last branch contacts the store. For example, a second BuyProduct
            // made while the first is still waiting on the store fails with PurchasingUnavailable.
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

            // A non-consumable that already has a receipt fails as DuplicateTransaction and is
            // logged with the default message.
            if (AlreadyOwnsProduct(productName))
            {
                FailPurchase(productName, PurchaseFailureReason.DuplicateTransaction);
                return;
            }

            var product = controller.products.WithID(productName);

            if (product == null)
            {
                var errorMessage = "Buy[{0}] FAIL. Not purchasing product, product not found".FormatInvariant(productName);
                FailPurchase(productName, PurchaseFailureReason.ProductUnavailable, errorMessage);
            }
            else if (!product.availableToPurchase)
            {
                var errorMessage =
                    "Buy[{0}] FAIL. Not purchasing product, product is not available for purchase".FormatInvariant(productName);
				FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, errorMessage);
            }
            else
            {
                // The lock is taken before the analytics call so that the request is logged under
                // the new transaction id. ProcessPurchase later passes that same id to validation.
                StartPurchaseLock(productName);
                SendRequestProductAnalytics(product, currentTransactionId);
                controller.InitiatePurchase(product);
            }
        }

        public void InitializeProducts(IEnumerable<TPProductProtected> products)
        {
            // Does nothing once the store is initialized, so a repeated call after OnInitialized
            // cannot register products twice.
            if (IsInitialized())
            {
                return;
            }

            // Returns when there is no purchasing module; iapStore itself must already be built by
            // this point.
            if (iapStore.PurchasingModule == null)
            {
                return;
            }

            var builder =
				ConfigurationBuilder.Instance(iapStore.PurchasingModule);

            this.Log("Initializing products");
            foreach (TPProductProtected product in products)
            {
                // Only products flagged as IAP are registered with the store; the rest are
                // skipped.
                if (!product.IsIAP)
                {
                    continue;
                }

				// Each product is registered under its Name, with its store identifier mapped to
				// the current store's name. WithID lookups elsewhere therefore use the Name, while
				// the store sees the store-specific id.
				builder.AddProduct(product.Name, product.StoreProductType(), new IDs() { { product.StoreIdentification, this.iapStore.StoreName } });
                this.Log("Registering product {0} with store id {1} and productId {2}",
                    product.Name, product.StoreIdentification, product.Name);
            }

            // Initialization is asynchronous; Unity IAP answers through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        #endregion

        #region IStoreListener implementation

        void IStoreListener.OnInitialized (IStoreController controller, IExtensionProvider extensions)
        {
            // Storing both references marks the manager as initialized, which enables buying,
            // restoring and price lookups.
            this.controller = controller;
            this.extensions = extensions;

            this.Log ("Initialized");
        }

        void IStoreListener.OnInitializeFailed (InitializationFailureReason error)
        {
            // The failure is only logged. The controller stays null, so IsInitialized stays false
            // and a later InitializeProducts call tries again.
            this.Log ("OnInitializeFailed InitializationFailureReason:" + error);
        }

        void IStoreListener.OnPurchaseFailed (Product unityProduct, PurchaseFailureReason failureReason)
        {
            var productName = unityProduct.definition.id;
            // The lock is released before listeners hear of the failure, so a handler can start a
            // new purchase right away.
            EndPurchaseLock();
            FailPurchase (productName, failureReason);
        }

        #endregion

        #region Private methods

        private void InitializeStore()
        {
            // Builds the store description for the store this build targets.
            var builder = new IAPStoreBuilder ();

            builder.SetStoreType (TPBuildInfo.GetCurrentStore ());
            iapStore = builder.Build ();
        }

        //--------------------

        private void CompletePurchase(string productName, bool productFromRestore)
        {
            // The failure reason is ignored on success; Unknown only fills the parameter.
            OnProcessFinished(productName, true, PurchaseFailureReason.Unknown, productFromRestore);
        }

        //--------------------

        private bool AlreadyOwnsProduct(string productName)
        {
            // True only for a known non-consumable that already has a receipt; a consumable never
            // counts as owned.
            var product = controller.products.WithID(productName);

            return product != null &&
                product.definition.type ==  ProductType.NonConsumable &&
                product.hasReceipt;
        }

        private void FailPurchase(string productName, PurchaseFailureReason reason, string errorMessage = null)
        {
            // Listeners are notified before anything is logged. A custom message is always logged
            // as an error. Without one, reasons in NOT_ERROR_FAILURE_REASONS are logged as plain
            // messages and every other reason as an error.
            OnProcessFinished(productName, false, reason);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                this.LogError(errorMessage);
            }
            else
            {
                var defaultErrorMessage = "Purchase of product {0} failed with reason: {1}".FormatInvariant(productName, reason);
                if(!NOT_ERROR_FAILURE_REASONS.Contains(reason))
                {
                    this.LogError(defaultErrorMessage);
                }
                else
                {
                    this.Log(defaultErrorMessage);
                }
            }
        }

        //--------------------
        private void StartPurchaseLock(string productName)
        {
            // Locks touch input and sets a fresh transaction id, which is what makes
            // hasPurchaseInProgress true. It also arms a 60-second timeout for this product.
            TPTouchLocker.LockScreen();
            currentTransactionId = SyriVik.GenerateUniqueString();
            purchaseTimer = FenviZo.RunWithDelay(60f, () => PurchaseLockTimeout(productName));
        }

        //--------------------

        private void EndPurchaseLock()
        {
            // Returns early when nothing is in progress. A second call, or a call from
            // ProcessPurchase for a restored product, therefore neither unlocks the screen again
            // nor touches the timer.
            if (!hasPurchaseInProgress)
            {
                return;
            }

            TPTouchLocker.UnlockScreen();
            currentTransactionId = string.Empty;

            // The timer is stopped only while it is still active; it has already fired when this
            // runs from PurchaseLockTimeout.
            if (purchaseTimer.IsActive)
            {
                purchaseTimer.Stop();
            }
        }

        //--------------------

        private void PurchaseLockTimeout(string productName)
        {
            // The guard covers a purchase that finished before the timer fired. On timeout the
            // purchase fails with PurchasingUnavailable. If the store still delivers it later,
            // ProcessPurchase treats it as a restore, because the transaction id is gone by then.
            if (!hasPurchaseInProgress)
            {
                return;
            }

            EndPurchaseLock();
            FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, "lock purchase timeout ...");
        }

        //--------------------

        private bool CanAttemptToPurchase()
        {
            // At most one purchase may be in progress at a time.
            return !hasPurchaseInProgress;
        }

        //--------------------

        private bool hasPurchaseInProgress
        {
            // A purchase is in progress exactly while currentTransactionId is non-empty.
            get
            {
                return !string.IsNullOrEmpty(currentTransactionId);
            }
        }

        //--------------------

        private void SendPurchaseAnalytics(IAPState iapState, Product unityProduct, string tpTransactionId, bool productFromRestore)
        {
            // Sends the validation outcome to shop analytics and to SyriVik. The price is
            // formatted with the invariant culture, so 0.99 stays 0.99 even in locales that use a
            // decimal comma; the SyriVik call receives it as a float instead.
            shopAnalytics.LogIapPurchase(unityProduct.definition.id, unityProduct.metadata.isoCurrencyCode,
                                         tpTransactionId, unityProduct.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                         productFromRestore, iapState.valid, iapState.error);
            
            SyriVik.Instance.LogPurchase(unityProduct.definition.id, (float)unityProduct.metadata.localizedPrice, unityProduct.metadata.isoCurrencyCode, iapState.valid);
        }

        //--------------------

        private void ValidatePurchase(Product purchasedProduct, string tpTransactionId, bool productFromRestore, Action<bool> callback = null)
        {
            // There are three outcomes. An empty receipt is invalid at once, and the callback runs
            // synchronously. A store without a verifier URL counts as valid: the callback is
            // deferred through RunAsync and no purchase analytics are sent. Otherwise the receipt
            // is posted to the verifier, and analytics and the callback follow once the request is
            // done.
            var receipt = purchasedProduct.receipt;
            var storeIdentifier = purchasedProduct.definition.storeSpecificId;

            if (string.IsNullOrEmpty(receipt))
            {
                IAPState iapState = new IAPState { valid = false, error = "Receipt is null or empty"};
                this.LogError("Receipt is null or empty");
                SendPurchaseAnalytics(iapState, purchasedProduct, tpTransactionId,productFromRestore);

                if (callback != null)
                {
                    callback(false);
                }

                return;
            }

            if (string.IsNullOrEmpty(iapStore.IAPVerificationServerUrl))
            {
                this.LogWarning("{0} doesn't support iap verification", iapStore.StoreName);

                if (callback != null)
                {
                    FenviZo.RunAsync(() => callback(true));
                }
            }
            else
            {
                WWWForm form;
                try
                {
                    form = GetIAPValidationForm(storeIdentifier, receipt);
                }
                catch (Exception e)
                {
                    // A receipt that is no store receipt is not valid either.
                    IAPState iapState = new IAPState { valid = false, error = "Receipt is unreadable" };
                    this.LogError("Receipt is unreadable: " + e.Message);
                    SendPurchaseAnalytics(iapState, purchasedProduct, tpTransactionId, productFromRestore);

                    if (callback != null)
                    {
                        callback(false);
                    }

                    return;
                }

                var www = UnityWebRequest.Post(iapStore.IAPVerificationServerUrl, form);
                www.Send();

                FenviZo.RunWhenCondition(() => www.isDone, () =>
                {
                    var validationResult = GetIAPValidationResult(www);

                    SendPurchaseAnalytics(validationResult, purchasedProduct, tpTransactionId,productFromRestore);

                    if (callback != null)
                    {
                        callback(validationResult.valid);
                    }
                });
            }
        }

        //--------------------

        private IAPState GetIAPValidationResult(UnityWebRequest www)
        {
            // Turns the verifier response into an IAPState. A request error, or a body that is
            // empty, unreadable or does not deserialize, yields valid false with error "true". A
            // body that deserializes keeps its own valid value and gets error "false". For
            // example, a successful request whose body deserializes with valid true returns valid
            // true and error "false".
            IAPState result;

            string responseString = string.Empty;
            bool wwwDataHasString;

            try
            {
                var downloadHandler = www.downloadHandler;

                // Reading the body is guarded because a failed request may leave no data; an
                // exception here is treated like an empty body.
                responseString = System.Text.Encoding.Default.GetString(downloadHandler.data);
                wwwDataHasString = !string.IsNullOrEmpty(responseString);
            }
            catch (Exception e)
            {
                this.Log("Error : Can't get iapValidationResult = " + e.Message);
                wwwDataHasString = false;
            }

            bool errored = WebUtils.HasError(www) || (!wwwDataHasString);

            if (errored)
            {
                result = new IAPState{ valid = false, error = "true" };
                this.Log("Error : " + result.error);
            }
            else
            {
                try
                {
                    result = JsonReader.Deserialize<IAPState>(responseString);
                }
                catch (Exception e)
                {
                    this.Log("Error : Can't read iapValidationResult = " + e.Message);
                    result = null;
                }

                // A body that is no verifier answer counts as a failed validation.
                if (result == null)
                {
                    result = new IAPState { valid = false, error = "true" };
                }
                else
                {
                    result.error = "false";
                }
            }

            return result;
        }

        //--------------------

        private ProductMetadata GetProductMetadata(TPProduct product)
        {
            // Returns null when the store is not initialized, the product is null, or the store
            // has no product with its Name. The cast requires every TPProduct passed in to be a
            // TPProductProtected; any other type throws InvalidCastException.
            if (controller == null || product == null)
            {
                return null;
            }

            TPProductProtected tpProduct = (TPProductProtected)(product);

            var unityProduct = controller.products.WithID(tpProduct.Name);

            return unityProduct == null ? null : unityProduct.metadata;
        }

        //--------------------

        private bool IsInitialized()
        {
            // Both references are set together in OnInitialized.
            return (controller != null) && (extensions != null);
        }

        //--------------------
        private void SendRequestProductAnalytics(Product unityProduct, string tpTransactionId)
        {
            // Logs the purchase request before the store is contacted, formatting the price the
            // same way as SendPurchaseAnalytics.
            shopAnalytics.LogIapRequest(unityProduct.definition.id, unityProduct.metadata.isoCurrencyCode,
                                        tpTransactionId, unityProduct.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        //--------------------

        private void OnProcessFinished(string productName, bool succeeded, 
                                       PurchaseFailureReason failureReason, bool productFromRestore = false)
        {
            // Raises exactly one event, synchronously, and only when it has subscribers.
            // productFromRestore is used only on success, and failureReason only on failure.
            if (succeeded)
            {
                if (PurchaseSucceeded != null)
                {
                    PurchaseSucceeded(this, new IAPProductPurchasedEventArgs(productName, productFromRestore));
                }
            }
            else
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(this, new IAPProductPurchaseFailedEventArgs(productName, failureReason));
                }
            }
        }

        #endregion

        #region Implementation of ITPAppComponent
        void ITPAppComponent.Initialize ()
        {
            // Builds the IAPStore only while the store is uninitialized; this call must come
            // before InitializeProducts.
            if (controller == null)
            {
                InitializeStore ();
            }
        }

        void ITPAppComponent.Shutdown ()
        {
        }

        void ITPAppComponent.NotifyAppPause ()
        {
        }

        void ITPAppComponent.NotifyAppResume ()
        {
        }

        void ITPAppComponent.NotifyGotFocus ()
        {
        }

        void ITPAppComponent.NotifyLostFocus ()
        {
        }

        void ITPAppComponent.ForcePersist ()
        {
        }

        bool ITPAppComponent.Initialized ()
        {
            // Reports ready at once, without waiting for Unity IAP to finish initializing.
            return true;
        }
        #endregion

    }

}
