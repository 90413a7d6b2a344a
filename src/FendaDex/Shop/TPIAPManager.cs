/*
 * Wraps Unity IAP for the shop. It sets up the store type, registers the game's IAP products, runs
 * one purchase at a time and restores purchases, and reports each outcome through the
 * PurchaseSucceeded and PurchaseFailed events. The expected order is ITPAppComponent.Initialize,
 * which builds the IAPStore, then InitializeProducts, after which Unity calls OnInitialized and
 * purchases become possible. BuyProduct takes a screen lock and a timeout, and Unity answers
 * through ProcessPurchase or OnPurchaseFailed, both of which release the lock. Real purchases are
 * then checked against the store's verification server, and that verdict goes only to analytics
 * and a log line, never to the events.
 */
namespace FendaDex.Shop
{
    using JsonFx.Json;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using FendaDex.Shop.Internal;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.Purchasing;

    /// <summary>
    /// State is shared across calls. controller and extensions arrive asynchronously from Unity,
    /// hasPurchaseInProgress and purchaseTimer form the one-at-a-time purchase lock, and
    /// currentTransactionId ties a purchase request to its later validation analytics.
    /// </summary>
    internal class TPIAPManager : IIAPManager, ITPAppComponent, IStoreListener
    {
        private static readonly string CLASS_NAME = typeof(TPIAPManager).Name;
        private IStoreController controller;
        private IExtensionProvider extensions;
        /// <summary>
        /// Starts true, and InitializeStore overwrites it: purchases are simulated when the build
        /// info asks for dummy IAP or the game runs in the editor.
        /// </summary>
        private bool useDummyStore = true;
        /// <summary>
        /// BuyProduct sets this to a fresh unique string, ProcessPurchase reuses it for validation
        /// analytics, and RestorePurchases clears it.
        /// </summary>
        private string currentTransactionId = string.Empty;
        private TPStopWatch purchaseTimer;
        /// <summary>
        /// This is the purchase lock flag. BuyProduct refuses to start while it is true, and only
        /// StartPurchaseLock and EndPurchaseLock change it.
        /// </summary>
        private bool hasPurchaseInProgress;
        private Action<bool> callback;
        private IAPStore iapStore;

        public event EventHandler<IAPProductPurchasedEventArgs> PurchaseSucceeded;

        public event EventHandler<IAPProductPurchaseFailedEventArgs> PurchaseFailed;

        private void InitializeStore()
        {
            TPBuildInfo buildInfo = TPBuildInfo.GetBuildInfo();
            this.useDummyStore = buildInfo.dummyIAP || Application.isEditor;
            IAPStoreBuilder builder = new IAPStoreBuilder();
            builder.SetStoreType(TPBuildInfo.GetCurrentStore());
            // The resulting IAPStore supplies the purchasing module, store name, type and
            // verification URL that InitializeProducts, RestorePurchases and ValidatePurchase read
            // later.
            this.iapStore = builder.Build();
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Unity calls this once initialization succeeds. Storing both objects makes
            // IsInitialized return true, which unblocks BuyProduct and RestorePurchases.
            this.controller = controller;
            this.extensions = extensions;
            FenleLix.Log("Initialized");
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            // The failure is only logged, so controller stays null. Later BuyProduct calls then
            // throw, and InitializeProducts will proceed again if called.
            FenleLix.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        void IStoreListener.OnPurchaseFailed(Product unityProduct, PurchaseFailureReason failureReason)
        {
            string productName = unityProduct.definition.id;
            // The lock is released before reporting, so a PurchaseFailed handler can start another
            // purchase right away.
            this.EndPurchaseLock();
            this.FailPurchase(productName, failureReason, null);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool hadPurchaseInProgress;
            string productName = args.purchasedProduct.definition.id;
            // hadPurchaseInProgress holds the negation of the lock flag, so the block below runs
            // only when the lock was held at entry. Success is raised in either case, so products
            // Unity delivers without a pending BuyProduct, such as restored ones, still fire
            // PurchaseSucceeded but skip validation.
            hadPurchaseInProgress = !this.hasPurchaseInProgress;
            this.CompletePurchase(productName);
            if (!hadPurchaseInProgress)
            {
                this.EndPurchaseLock();
                // Validation runs after the success event, so its result reaches only analytics
                // and this log line. currentTransactionId still holds the id generated in
                // BuyProduct.
                this.ValidatePurchase(args.purchasedProduct, currentTransactionId, validated => FenleLix.Log("[TPIAPManager] product validation result: " + validated));
            }
            // Returning Complete tells Unity the transaction is finished, so it is not
            // redelivered, whatever validation later decides.
            return PurchaseProcessingResult.Complete;
        }

        private void CompletePurchase(string productName)
        {
            this.OnProcessFinished(productName, true, PurchaseFailureReason.Unknown);
        }

        public string GetProductLocalizedPrice(TPProduct product)
        {
            FenleLix.Log("Get Product Localized Price:" + product.Name);
            ProductMetadata metadata = this.GetProductMetadata(product);
            if (metadata != null)
            {
                FenleLix.Log(metadata.localizedPriceString);
            }
            // Returns the text "Unavailable" when the controller isn't ready or the store doesn't
            // know the product.
            return (metadata != null) ? metadata.localizedPriceString : "Unavailable";
        }

        public void RestorePurchases(Action<bool> callback)
        {
            if (!this.IsInitialized())
            {
                FenleLix.LogError("RestorePurchases FAIL. Not initialized.");
            }
            else if (this.iapStore.Type == TPBuildInfo.Store.apple)
            {
                // Apple is the only store where restore runs. The id from an earlier BuyProduct is
                // cleared first so it is not tied to restored transactions.
                this.currentTransactionId = string.Empty;
                extensions.GetExtension<IAppleExtensions>().RestoreTransactions(callback);
            }
            else
            {
                // On this path, and when not initialized, the callback passed in is not invoked.
                FenleLix.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + this.iapStore.Type);
            }
        }

        /// <summary>
        /// Checks run in order. Missing initialization and a held lock throw, while ownership and
        /// availability problems are reported through PurchaseFailed. For example, a second
        /// BuyProduct during a purchase throws InvalidOperationException rather than raising an
        /// event.
        /// </summary>
        public void BuyProduct(string productName)
        {
            if (!this.IsInitialized())
            {
                throw new InvalidOperationException("Cannot buy a product before initialization");
            }
            if (!this.CanAttemptToPurchase())
            {
                throw new InvalidOperationException(string.Format("Buy[{0}] FAIL. There is another purchase in progress.", productName));
            }
            if (this.AlreadyOwnsProduct(productName))
            {
                // A non-consumable that already has a receipt fails with DuplicateTransaction,
                // without taking the lock or contacting the store.
                this.FailPurchase(productName, PurchaseFailureReason.DuplicateTransaction, null);
            }
            else if (this.useDummyStore)
            {
                // The simulated path still takes the lock, then after a delay of 2 reports success
                // and releases the lock, sending no analytics or validation. Initialization is
                // still required, since AlreadyOwnsProduct reads controller.
                this.StartPurchaseLock(productName);
                FenviZo.RunWithDelay(2f, () =>
                {
                    this.CompletePurchase(productName);
                    this.EndPurchaseLock();
                }, 0);
            }
            else
            {
                Product productToPurchase = this.controller.products.WithID(productName);
                if (productToPurchase == null)
                {
                    string str2 = string.Format("Buy[{0}] FAIL. Not purchasing product, product not found", productName);
                    this.FailPurchase(productName, PurchaseFailureReason.ProductUnavailable, str2);
                }
                else if (!productToPurchase.availableToPurchase)
                {
                    string str3 = string.Format("Buy[{0}] FAIL. Not purchasing product, product is not available for purchase", productName);
                    this.FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, str3);
                }
                else
                {
                    this.StartPurchaseLock(productName);
                    // A new id per real purchase links the request analytics sent here with the
                    // validation analytics sent from ProcessPurchase.
                    this.currentTransactionId = SyriVik.instance.GenerateUniqueString();
                    this.SendRequestProductAnalytics(productToPurchase, this.currentTransactionId);
                    // Unity answers asynchronously through ProcessPurchase or OnPurchaseFailed,
                    // and either one releases the lock. If neither arrives, PurchaseLockTimeout
                    // releases it.
                    this.controller.InitiatePurchase(productToPurchase);
                }
            }
        }

        private bool AlreadyOwnsProduct(string productName)
        {
            Product product = this.controller.products.WithID(productName);
            // Consumables and subscriptions always return false, so they can be bought repeatedly.
            return (((product != null) && (product.definition.type == ProductType.NonConsumable)) && product.hasReceipt);
        }

        private void FailPurchase(string productName, PurchaseFailureReason reason, string errorMessage = null)
        {
            // The event is raised before logging. A null or empty message is replaced by a default
            // built from the class name, product and reason.
            this.OnProcessFinished(productName, false, reason);
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = string.Format("[{0}] Purchase of product {1} failed with reason: {2}", CLASS_NAME, productName, reason);
            }
            FenleLix.LogError(errorMessage);
        }

        private void StartPurchaseLock(string productName)
        {
            TPTouchLocker.LockScreen(null);
            this.hasPurchaseInProgress = true;
            // Arms a timeout with a delay of 60. The returned timer is kept so EndPurchaseLock can
            // stop it when the store answers first.
            this.purchaseTimer = FenviZo.RunWithDelay(60f, () => this.PurchaseLockTimeout(productName), 0);
        }

        private void EndPurchaseLock()
        {
            TPTouchLocker.UnlockScreen();
            this.hasPurchaseInProgress = false;
            // Only an active timer is stopped. EndPurchaseLock is also reached from
            // PurchaseLockTimeout, after the timer has already fired.
            if (this.purchaseTimer.IsActive)
            {
                this.purchaseTimer.Stop();
            }
        }

        private void PurchaseLockTimeout(string productName)
        {
            // The flag check makes a timeout do nothing once the store has already answered and
            // the lock was released.
            if (this.hasPurchaseInProgress)
            {
                this.EndPurchaseLock();
                string errorMessage = string.Format("[{0}] lock purchase timeout ...", CLASS_NAME);
                this.FailPurchase(productName, PurchaseFailureReason.PurchasingUnavailable, errorMessage);
            }
        }

        private bool CanAttemptToPurchase()
        {
            return !this.hasPurchaseInProgress;
        }

        private void SendPurchaseAnalytics(IAPState iapState, Product unityProduct, string tpTransactionId)
        {
            // The fifth argument is true when no transaction id is set, for example after
            // RestorePurchases cleared it. The price is sent as text here and as a float to
            // LogPurchase.
            TPIAPPurchaseAnalytics analytics = new TPIAPPurchaseAnalytics(unityProduct.definition.id, unityProduct.metadata.isoCurrencyCode, tpTransactionId, unityProduct.metadata.localizedPrice.ToString(), string.IsNullOrEmpty(tpTransactionId), iapState.valid, iapState.error);
            analytics.Submit();
            SyriVik.instance.LogPurchase(unityProduct.definition.id, (float)unityProduct.metadata.localizedPrice, unityProduct.metadata.isoCurrencyCode, iapState.valid);
        }

        /// <summary>
        /// There are three outcomes. An empty receipt is reported invalid to analytics and the
        /// callback at once. A store without a verification URL counts as valid, with the callback
        /// deferred through RunAsync and no analytics sent. Otherwise the receipt is posted to the
        /// server and handled when the request completes.
        /// </summary>
        private void ValidatePurchase(Product purchasedProduct, string tpTransactionId, Action<bool> callback = null)
        {
            string receiptString = purchasedProduct.receipt;
            string storeSpecificId = purchasedProduct.definition.storeSpecificId;
            if (string.IsNullOrEmpty(receiptString))
            {
                IAPState state = new IAPState { valid = false, error = "Receipt is null or empty" };
                FenleLix.LogError("[TPIAPVerifier] Receipt is null or empty");
                this.SendPurchaseAnalytics(state, purchasedProduct, tpTransactionId);
                if (callback != null)
                {
                    callback.Invoke(false);
                }
            }
            else if (string.IsNullOrEmpty(this.iapStore.IAPVerificationServerUrl))
            {
                FenleLix.LogWarning(string.Format("[{0}] {1} doesn't support iap verification", CLASS_NAME, this.iapStore.StoreName));
                if (callback != null)
                {
                    FenviZo.RunAsync(() =>
                    {
                        callback.Invoke(true);
                    });
                }
            }
            else
            {
                WWWForm iAPValidationForm = GetIAPValidationForm(storeSpecificId, receiptString);
                UnityWebRequest www = UnityWebRequest.Post(this.iapStore.IAPVerificationServerUrl, iAPValidationForm);
                www.Send();
                // The request is polled until isDone rather than awaited, and the closure keeps
                // www, the product and the id alive until then.
                FenviZo.RunWhenCondition(() => www.isDone, () =>
                {
                    IAPState validationState = GetIAPValidationResult(www);
                    SendPurchaseAnalytics(validationState, purchasedProduct, tpTransactionId);
                    if (callback != null)
                    {
                        callback(validationState.valid);
                    }
                });
            }
        }

        private IAPState GetIAPValidationResult(UnityWebRequest www)
        {
            IAPState state;
            string iapValidationResult = string.Empty;
            try
            {
                // A missing download handler or data lands in the catch and leaves the result
                // empty, which the next lines treat as an error.
                iapValidationResult = Encoding.Default.GetString(www.downloadHandler.data);
            }
            catch (Exception ex)
            {
                FenleLix.Log("[TPIAPVerifier] Error : Can't get iapValidationResult = " + ex.Message);
            }
            bool hasIAPValidationResult = !string.IsNullOrEmpty(iapValidationResult);
            // A network error, an empty body or response code 0x194 counts as failure, and error
            // then becomes isError.ToString(), which is "True". A good reply has its error set to
            // "false" after parsing; for example, a body of {"valid":true} gives valid true and
            // error "false".
            bool isError = (www.isError || !hasIAPValidationResult) || (www.responseCode == 0x194);
            if (isError)
            {
                state = new IAPState { valid = false, error = isError.ToString() };
                FenleLix.Log("[TPIAPVerifier] Error : " + state.error);
            }
            else
            {
                state = JsonReader.Deserialize<IAPState>(iapValidationResult);
                state.error = "false";
            }
            return state;
        }

        private static WWWForm GetIAPValidationForm(string productStoreId, string receiptString)
        {
            // The receipt is Unity's unified JSON with Store, TransactionId and Payload. Only
            // Payload is sent, along with the store-specific product id and the app identifier.
            IAPReceipt receipt = JsonReader.Deserialize<IAPReceipt>(receiptString);
            WWWForm form = new WWWForm();
            string env = "Production";
            // Debug builds and the editor ask the server for its development environment.
            if (Debug.isDebugBuild || Utils.isUnityEditor())
            {
                env = "Development";
            }
            form.AddField("env", env);
            form.AddField("productId", productStoreId);
            form.AddField("packageName", Application.identifier);
            form.AddField("rawStoreReceipt", receipt.Payload);
            FenleLix.Log(string.Format("[TPIAPVerifier] rawStoreReceipt = {0}", receipt.Payload));
            TPBuildInfo.Store currentStore = TPBuildInfo.GetCurrentStore();
            switch (currentStore)
            {
                case TPBuildInfo.Store.google:
                    {
                        // On Google the payload is itself JSON whose "json" member is a further
                        // JSON string, so it is parsed twice to reach purchaseToken.
                        SimpleJSON.JSONNode payload = SimpleJSON.JSON.Parse(receipt.Payload);
                        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse((string)payload["json"]);
                        form.AddField("purchaseToken", (string)json["purchaseToken"]);
                        form.AddField("kind", "iap");
                        break;
                    }
                case TPBuildInfo.Store.apple:
                    {
                        form.AddField("appReceipt", receipt.Payload);
                        break;
                    }
                default:
                    {
                        // Other stores get only the common fields.
                        FenleLix.Log("Cant generate iap validation form for:" + currentStore);
                        break;
                    }
            }
            return form;
        }

        private ProductMetadata GetProductMetadata(TPProduct product)
        {
            if (this.controller != null)
            {
                // The explicit cast throws InvalidCastException if product is not a
                // TPProductProtected.
                TPProductProtected productData = (TPProductProtected)product;
                Product unityProduct = this.controller.products.WithID(productData.Name);
                return (unityProduct != null) ? unityProduct.metadata : null;
            }
            return null;
        }

        /// <summary>
        /// Requires ITPAppComponent.Initialize to have built iapStore first. It does nothing once
        /// initialized, skips products not flagged IsIAP, and maps each registered product's
        /// StoreIdentification to the current store name.
        /// </summary>
        public void InitializeProducts(IEnumerable<TPProductProtected> products)
        {
            if (!this.IsInitialized())
            {
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(this.iapStore.PurchasingModule, new UnityEngine.Purchasing.Extension.IPurchasingModule[0]);
                FenleLix.Log("Initializing products");
                foreach (TPProductProtected product in products)
                {
                    if (product.IsIAP)
                    {
                        builder.AddProduct(product.Name, product.StoreProductType(), new IDs
                        {
                            {
                                product.StoreIdentification,
                                this.iapStore.StoreName
                            }
                        });
                        FenleLix.Log(new object[] { "Registering product ", product.Name, " with store id ", product.StoreIdentification, "productId", product.Name });
                    }
                }
                // Initialization is asynchronous, and the result arrives at OnInitialized or
                // OnInitializeFailed on this instance.
                UnityPurchasing.Initialize(this, builder);
            }
        }

        private bool IsInitialized()
        {
            // Both must be set, and OnInitialized assigns them together.
            return ((this.controller != null) && (this.extensions != null));
        }

        private void SendRequestProductAnalytics(Product unityProduct, string tpTransactionId)
        {
            new TPIAPRequestAnalytics { productId = unityProduct.definition.id, tCurrencyCode = unityProduct.metadata.isoCurrencyCode, tIAPId = tpTransactionId, tPrice = unityProduct.metadata.localizedPrice.ToString() }.Submit();
        }

        /// <summary>
        /// A null check on each event means having no subscriber is fine. failureReason is ignored
        /// on success.
        /// </summary>
        private void OnProcessFinished(string productName, bool succeeded, PurchaseFailureReason failureReason)
        {
            if (succeeded)
            {
                if (this.PurchaseSucceeded != null)
                {
                    this.PurchaseSucceeded(this, new IAPProductPurchasedEventArgs(productName));
                }
            }
            else if (this.PurchaseFailed != null)
            {
                this.PurchaseFailed(this, new IAPProductPurchaseFailedEventArgs(productName, failureReason));
            }
        }

        void ITPAppComponent.Initialize()
        {
            // Store settings are rebuilt only until the controller has been received.
            if (this.controller == null)
            {
                this.InitializeStore();
            }
        }

        void ITPAppComponent.Shutdown()
        {
        }

        void ITPAppComponent.NotifyAppPause()
        {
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
        }

        /// <summary>
        /// Shape of Unity's receipt JSON as read by GetIAPValidationForm. ToString includes the
        /// full payload.
        /// </summary>
        public class IAPReceipt
        {
            public string Store;
            public string TransactionId;
            public string Payload;

            public override string ToString()
            {
                return string.Format("[IAPReceipt : store={0} transaction={1} payload={2} ]", this.Store, this.TransactionId, this.Payload);
            }
        }

        /// <summary>
        /// Validation verdict: valid comes from the server JSON, and error holds "false", "True" or
        /// a receipt message, as set by ValidatePurchase and GetIAPValidationResult.
        /// </summary>
        public class IAPState
        {
            public bool valid;
            public string error;
        }

        /// <summary>
        /// Wraps a success flag that only the constructor can set.
        /// </summary>
        public class IAPFinishedArgs
        {
            public IAPFinishedArgs(bool succeeded)
            {
                this.transactionSucceeded = succeeded;
            }

            public bool transactionSucceeded { get; private set; }
        }
    }
}
