/*
 * Exercises the shop modules: the credits wallet with its validation, logging and delayed saving;
 * the product catalogue with purchase counts persisted in TPDB; credit purchases; real-money
 * purchases through Unity IAP with server verification; and the prices shown in the shop popup.
 * The tests use TalriDor's running modules, and StartCredits, StartShop and StartStore construct
 * further instances over the same saved data to show what a later start reads. Real-money
 * purchases fail as declined unless the test first calls
 * StandardPurchasingModule.TestApprovePurchase for the product. Every test restores the balances
 * it changes, because all of them share one wallet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaDex;
using FendaDex.ConfigsAndSetup;
using FendaDex.Persistence;
using FendaDex.Shop;
using FendaDex.Shop.Internal;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using GameServerStandIn;
using Match3;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Valroren.ScreenFlow;
using Xunit;

namespace Tests
{
    // The shop: the credits wallet, the product catalogue, buying with credits, buying with real money (the
    // store stand-in answers unpaid unless a test approves the purchase) and the prices the shop shows.
    public class ShopTests
    {
        /// <summary>
        /// Credit and product names as the wallet and catalogue use them.
        /// </summary>
        const string SC = "playerSC";
        const string MoreMoves = "preGameBooster_MORE_MOVES";
        const string Rainbow = "preGameBooster_RAINBOW";
        /// <summary>
        /// The TPDB keys under which the serializer stores the wallet and the product purchase
        /// counts.
        /// </summary>
        const string SavedCredits = "TPObjectSerializer/_TPCreditManager";
        const string SavedCounts = "TPObjectSerializer/_TPProductCount";
        const string OneTime = "one_time_test_product";

        // A Google Play receipt as Unity IAP hands it over: the unified receipt around the store's payload.
        static readonly string GoogleReceipt = Json(new { Store = "GooglePlay", TransactionID = "GPA.1",
            Payload = Json(new { json = Json(new { purchaseToken = "token-1" }), signature = "sig" }) });

        public ShopTests()
        {
            GameWorld.Start();
        }

        /// <summary>
        /// Every test goes through TalriDor's running wallet unless it constructs its own.
        /// </summary>
        static ICredits Credits => TalriDor.Credits;

        static string Json(object value)
        {
            return System.Text.Json.JsonSerializer.Serialize(value);
        }

        /// <summary>
        /// Reads the last persisted wallet from TPDB, not the live balances, which is how the tests
        /// tell whether a save has happened yet.
        /// </summary>
        static Dictionary<string, double> Saved()
        {
            return TPObjectSerializer.Instance.DeserializeFromJson<Dictionary<string, double>>(TPDB.Instance.GetString(SavedCredits));
        }

        // Another start of a module over the same saved data, built as TalriDor builds it.
        static ICredits StartCredits()
        {
            // Built with the same dependencies TalriDor passes; Initialize loads the balances from
            // the saved data and the remote defaults.
            var credits = new CreditManager(TPObjectSerializer.Instance, TalriDor.RemoteConfig, FenviZo.Instance, new ShopAnalytics(SyriVik.Instance));
            ((ITPAppComponent)credits).Initialize();
            return credits;
        }

        /// <summary>
        /// A second shop over a new IAP manager; the store is not ready yet when this returns,
        /// which the one-at-a-time and restore tests rely on.
        /// </summary>
        static IShop StartShop(out IIAPManagerComponent iap)
        {
            iap = IAPManagerFactory.Create(new ShopAnalytics(SyriVik.Instance));
            iap.Initialize();
            var shop = ShopManager.Create(iap, TalriDor.Credits);
            ((ITPAppComponent)shop).Initialize();
            return shop;
        }

        // A store of the build's store or another, over the catalogue's real-money products and a one-time
        // (non-consumable) product built in memory: the shipped catalogue has none.
        static IIAPManagerComponent StartStore(string store)
        {
            // The build's store is swapped only while the IAP manager is created and initialized,
            // then put back, so the manager keeps the store it was given.
            var buildInfo = TPBuildInfo.GetBuildInfo();
            string shipped = buildInfo.store;
            buildInfo.store = store;
            var iap = IAPManagerFactory.Create(new ShopAnalytics(SyriVik.Instance));
            iap.Initialize();
            buildInfo.store = shipped;
            // Not part of the shipped catalogue; it is added with the catalogue's products so a
            // non-consumable can be bought and restored.
            var oneTime = new ProductNonConsumable(new TPProductConfigEntry { productType = TPProductConfigEntry.TPProductType.TPNonConsumable, Name = OneTime, isIap = true }, 0);
            iap.InitializeProducts(TalriDor.Shop.Products.Cast<TPProductProtected>().Append(oneTime));
            // One frame lets the store finish initializing before the caller buys.
            Engine.Frame();
            return iap;
        }

        // The remote-config server holds this value (null: none) once the game fetches again.
        static void FetchRemote(string key, string value)
        {
            // A null value removes the key from the server; then a new remote-config module
            // fetches, so TalriDor.RemoteConfig reflects the change.
            if (value == null)
            {
                FirebaseRemoteConfig.ServerValues.Remove(key);
            }
            else
            {
                FirebaseRemoteConfig.ServerValues[key] = value;
            }
            ITPAppComponent remoteConfig = new TPRemoteConfig();
            remoteConfig.Initialize();
            GameWorld.RunUntil(remoteConfig.Initialized);
        }

        [Fact]
        public void WalletAddsSubtractsSetsAndExchangesAndLogsEveryChange()
        {
            Assert.Contains(SC, Credits.CreditKeys);
            Assert.Contains("preGameBooster_RAINBOW_AREA", Credits.CreditKeys);
            // Balances before the changes; the final checks compare against them.
            double sc = Credits.GetCreditValue(SC), moves = Credits.GetCreditValue(MoreMoves);
            int since = GameWorld.EventCount;

            Credits.AddCredits(SC, 30, "test");
            Credits.SubtractCredits(SC, 10, "test");
            // Exchanging 20 SC for 2 More Moves returns true; SC is back at its start after +30,
            // -10 and -20.
            Assert.True(Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 20 } }, new Dictionary<string, double> { { MoreMoves, 2 } }, "test"));
            Assert.Equal(new[] { sc, moves + 2 }, new[] { Credits.GetCreditValue(SC), Credits.GetCreditValue(MoreMoves) });
            Credits.SetCredits(MoreMoves, moves, "test");
            Assert.Equal(moves, Credits.GetCreditValue(MoreMoves));

            var logged = GameWorld.Events("tp_virtual_transaction", since);
            // credit_current is the balance before each change, for example "playerSC 30 " + sc
            // for the first add; the exchange logs the gained credit before the spent one.
            Assert.Equal(new[] { "playerSC 30 " + sc, "playerSC -10 " + (sc + 30), MoreMoves + " 2 " + moves, "playerSC -20 " + (sc + 20), MoreMoves + " -2 " + (moves + 2) },
                logged.Select(e => e["transaction_credit"] + " " + e["credit_delta"] + " " + e["credit_current"]));
            // Both halves of the exchange share one transaction id, while separate calls get
            // different ids.
            Assert.Equal(logged[2]["transaction_id"], logged[3]["transaction_id"]);
            Assert.NotEqual(logged[0]["transaction_id"], logged[1]["transaction_id"]);
        }

        [Fact]
        public void WalletRefusesZeroNegativeOverdraftAndUnknownNamesAndChangesNothing()
        {
            // A snapshot of every balance; the final assertion shows that none of the refused
            // calls changed anything, including the partly valid multi-credit ones.
            var before = Credits.CreditKeys.ToDictionary(k => k, k => Credits.GetCreditValue(k));
            var one = new Dictionary<string, double> { { MoreMoves, 1 } };

            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.AddCredits(SC, 0, "test"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.SubtractCredits(SC, -5, "test"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.SetCredits(SC, -1, "test"));
            // Spending one more than the balance throws InvalidOperationException instead of going
            // negative.
            Assert.Throws<InvalidOperationException>(() => Credits.SubtractCredits(SC, before[SC] + 1, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.AddCredits("gold", 5, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.SetCredits("gold", 5, "test"));
            // An exchange the player cannot afford returns false, while a zero, negative or
            // unknown amount throws.
            Assert.False(Credits.ExchangeCredits(new Dictionary<string, double> { { SC, before[SC] + 1 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 0 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, -50 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 1 } }, new Dictionary<string, double> { { "gold", 1 } }, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.AddCredits(new Dictionary<string, double> { { MoreMoves, 1 }, { "gold", 1 } }, "test"));
            // The first entry is affordable but the second is not; the whole call is refused, and
            // the snapshot check shows the first was not spent.
            Assert.Throws<InvalidOperationException>(() => Credits.SubtractCredits(new Dictionary<string, double> { { SC, 1 }, { MoreMoves, before[MoreMoves] + 1 } }, "test"));

            Assert.Equal(before, Credits.CreditKeys.ToDictionary(k => k, k => Credits.GetCreditValue(k)));
        }

        [Fact]
        public void WalletSavesTenSecondsAfterAChangeOnPauseAndOnShutdownAndTheNextStartLoadsIt()
        {
            double sc = Credits.GetCreditValue(SC);
            // The pause saves any pending change first, so the delay checked below starts from
            // this test's own change.
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);

            Credits.AddCredits(SC, 5, "test");
            // The frame counts 9 * 30, then 2 * 30 more, fall on either side of the ten-second
            // save delay in the test's name: before it the saved value is unchanged, after it the
            // +5 is stored.
            Engine.RunFrames(9 * 30);
            Assert.Equal(sc, Saved()[SC]);
            Engine.RunFrames(2 * 30);
            Assert.Equal(sc + 5, Saved()[SC]);

            Credits.AddCredits(SC, 5, "test");
            // A pause saves at once, without waiting for the delay.
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
            Assert.Equal(sc + 10, Saved()[SC]);

            // A second wallet module started over the same data reads the +10 balance, and its
            // Shutdown saves its own +5 change.
            var next = StartCredits();
            Assert.Equal(sc + 10, next.GetCreditValue(SC));
            next.AddCredits(SC, 5, "test");
            ((ITPAppComponent)next).Shutdown();
            Assert.Equal(sc + 15, Saved()[SC]);

            // The balance is restored and ForcePersist saves it at once, so the stored wallet does
            // not keep the test's changes.
            Credits.SetCredits(SC, sc, "test");
            Credits.ForcePersist();
        }

        [Fact]
        public void StartingCreditsAreTheConfigsThenTheRemoteDefaultsThenTheSavedValues()
        {
            // The stored wallet is saved and put back in the finally block, together with the
            // server's DefaultCredits.
            string saved = TPDB.Instance.GetString(SavedCredits);
            FetchRemote("DefaultCredits", "{\"playerSC\": 1234, \"gold\": 9}");
            try
            {
                // With no saved wallet, the start uses the remote defaults over the configs:
                // playerSC 1234, playerLives 5 from the configs, More Moves 0.
                TPDB.Instance.DeleteKey(SavedCredits);
                var first = StartCredits();
                Assert.Equal(new[] { 1234d, 5d, 0d }, new[] { first.GetCreditValue(SC), first.GetCreditValue("playerLives"), first.GetCreditValue(MoreMoves) });
                // The remote defaults name an unknown credit, gold, which is not added to the
                // wallet.
                Assert.DoesNotContain("gold", first.CreditKeys);

                // A saved wallet overrides the defaults for the credits it holds (playerSC 42);
                // credits it lacks keep their defaults, and its unknown gold is dropped too.
                TPDB.Instance.SetString(SavedCredits, "{\"playerSC\": 42, \"gold\": 3}");
                var next = StartCredits();
                Assert.Equal(new[] { 42d, 5d }, new[] { next.GetCreditValue(SC), next.GetCreditValue("playerLives") });
                Assert.DoesNotContain("gold", next.CreditKeys);
            }
            finally
            {
                TPDB.Instance.SetString(SavedCredits, saved);
                FetchRemote("DefaultCredits", null);
            }
        }

        [Fact]
        public void CatalogueHoldsEveryOfferedBundleAndPurchaseCountsSurviveARestart()
        {
            // Each bundle offer names two product ids, and both must be in the catalogue as
            // real-money products.
            var offered = BundleOffersRemoteConfig.GetConfig().bundleOffers.SelectMany(o => new[] { o.bundle.productID, o.bundle.productIDRaw });
            // GetProduct returning null makes IsIAP null, which fails Assert.True, so a missing
            // product fails with its id.
            Assert.All(offered, id => Assert.True(TalriDor.Shop.GetProduct(id)?.IsIAP, id));

            var product = TalriDor.Shop.GetProduct("booster_more_moves");
            Credits.AddCredits(SC, 80, "test");
            // Buys a More Moves booster for 80 SC, so its purchase count goes up.
            Assert.True(TalriDor.Shop.BuyWithCredits(product, product.CreditPaymentMethods.First()));
            // A newly started shop reads the raised count, so counts are saved when a purchase
            // happens.
            Assert.Equal(product.PurchaseCount, StartShop(out _).GetProduct(product.Name).PurchaseCount);

            string saved = TPDB.Instance.GetString(SavedCounts);
            // With no saved counts, a new shop lists the same products in the same order, each
            // with a count of 0.
            TPDB.Instance.DeleteKey(SavedCounts);
            var firstRun = StartShop(out _);
            Assert.Equal(TalriDor.Shop.Products.Select(p => p.Name), firstRun.Products.Select(p => p.Name));
            Assert.All(firstRun.Products, p => Assert.Equal(0, p.PurchaseCount));
            TPDB.Instance.SetString(SavedCounts, saved);
            // Removes the More Moves booster granted by the purchase above.
            Credits.SubtractCredits(MoreMoves, 1, "test");
        }

        [Fact]
        public void BuyingWithCreditsSpendsThePriceAndGrantsTheProduct()
        {
            var product = TalriDor.Shop.GetProduct("booster_rainbow");
            Credits.AddCredits(SC, 120, "test");
            double sc = Credits.GetCreditValue(SC), rainbow = Credits.GetCreditValue(Rainbow), count = product.PurchaseCount;

            Assert.True(TalriDor.Shop.BuyWithCredits(product, product.CreditPaymentMethods.First()));

            // The 120 added is the booster's price: SC goes back to its start, the Rainbow booster
            // goes up by 1, and the count goes up by 1.
            Assert.Equal(new[] { sc - 120, rainbow + 1, count + 1 }, new[] { Credits.GetCreditValue(SC), Credits.GetCreditValue(Rainbow), product.PurchaseCount });
            Credits.SubtractCredits(Rainbow, 1, "test");
        }

        [Fact]
        public void ACreditPurchaseThePlayerCannotPayIsRefusedLoggedAndNotCounted()
        {
            var product = TalriDor.Shop.GetProduct("booster_rainbow");
            var cheaperPrice = TalriDor.Shop.GetProduct("booster_more_moves").CreditPaymentMethods.First();
            double sc = Credits.GetCreditValue(SC), rainbow = Credits.GetCreditValue(Rainbow), count = product.PurchaseCount;
            int since = GameWorld.EventCount;
            // 100 SC is 20 short of the Rainbow's 120 price.
            Credits.SetCredits(SC, 100, "test");

            Assert.False(TalriDor.Shop.BuyWithCredits(product, product.CreditPaymentMethods.First()));
            // The cheaper payment method belongs to More Moves; it is also refused, and its event
            // still records the Rainbow's 120.
            Assert.False(TalriDor.Shop.BuyWithCredits(product, cheaperPrice));

            Assert.Equal(new[] { 100, rainbow, count }, new[] { Credits.GetCreditValue(SC), Credits.GetCreditValue(Rainbow), product.PurchaseCount });
            // Each refusal logs a no-currency event with the credit, the balance of 100, the price
            // of 120 and the product name.
            Assert.Equal(new[] { "playerSC 100 120 booster_rainbow", "playerSC 100 120 booster_rainbow" }, GameWorld.Events("tp_no_currency", since).Select(e =>
                e["fail_transaction_credit"] + " " + e["fail_credit_current"] + " " + e["fail_credit_delta"] + " " + e["fail_transaction_source"]));
            Credits.SetCredits(SC, sc, "test");
        }

        [Fact]
        public void RealMoneyPurchaseFailsUnpaidAndOnlyAnApprovedOneCreditsAndIsVerified()
        {
            var product = TalriDor.Shop.GetProduct("sc_pack_2");
            double sc = Credits.GetCreditValue(SC), count = product.PurchaseCount;
            int since = GameWorld.EventCount, requests = GameServer.Requests.Count;
            // The purchase count property is read before and after: a purchase whose verification
            // comes back invalid must leave it as it was.
            FirebaseAnalytics.UserProperties.TryGetValue("cumulative_purchases", out string purchases);
            var results = new List<string>();

            // Not approved, so the store answers declined, and no credits or count change.
            TalriDor.Shop.BuyWithIAP(product, (succeeded, reason) => results.Add(succeeded + " " + reason));
            GameWorld.RunUntil(() => results.Count == 1);
            Assert.Equal(new[] { sc, count }, new[] { Credits.GetCreditValue(SC), product.PurchaseCount });

            // Approves the next purchase of this product with the receipt built above.
            StandardPurchasingModule.TestApprovePurchase("sc_pack_2", GoogleReceipt);
            TalriDor.Shop.BuyWithIAP(product, (succeeded, reason) => results.Add(succeeded + " " + reason));
            GameWorld.RunUntil(() => results.Count == 2);
            Assert.Equal(new[] { "False PaymentDeclined", "True Unknown" }, results);
            // The pack grants 550 SC, counts once, and is saved at once rather than after the
            // usual delay.
            Assert.Equal(new[] { sc + 550, count + 1 }, new[] { Credits.GetCreditValue(SC), product.PurchaseCount });
            Assert.Equal(sc + 550, Saved()[SC]);

            // The purchase event arrives after verification, so the test waits for it before
            // looking at the requests.
            GameWorld.RunUntil(() => GameWorld.Events("tp_iap_purchase", since).Count == 1);
            var verify = GameServer.Requests.Skip(requests).Single(r => r.Path == "/iapverifier/google");
            // The verify request carries the product id and the purchase token read from inside
            // the receipt's nested payload.
            Assert.Contains("productId=sc_pack_2", verify.Body);
            Assert.Contains("purchaseToken=token-1", verify.Body);
            var purchase = GameWorld.Events("tp_iap_purchase", since)[0];
            // The verification reports the purchase as invalid ("false"), yet the credits granted
            // above stay.
            Assert.Equal(new object[] { "sc_pack_2", "false" }, new[] { purchase["product_id"], purchase["tpurchase_valid"] });
            // One purchase request event per attempt: the declined one and the approved one.
            Assert.Equal(2, GameWorld.Events("tp_iap_request", since).Count);
            FirebaseAnalytics.UserProperties.TryGetValue("cumulative_purchases", out string purchasesAfter);
            Assert.Equal(purchases, purchasesAfter);
            Credits.SetCredits(SC, sc, "test");
        }

        [Fact]
        public void RealMoneyPurchasesGoOneAtATimeForStoreProductsOnceTheStoreIsReady()
        {
            var pack = TalriDor.Shop.GetProduct("sc_pack_1");
            double sc = Credits.GetCreditValue(SC);
            var results = new List<string>();
            IAPPurchaseCompleted record = (succeeded, reason) => results.Add(succeeded + " " + reason);

            // A second purchase while the first is still pending throws InvalidOperationException.
            TalriDor.Shop.BuyWithIAP(pack, record);
            Assert.Throws<InvalidOperationException>(() => TalriDor.Shop.BuyWithIAP(pack, record));
            GameWorld.RunUntil(() => results.Count == 1);
            // More Moves is a credit product, so the store refuses it as unavailable.
            TalriDor.Shop.BuyWithIAP(TalriDor.Shop.GetProduct("booster_more_moves"), record);
            var shop = StartShop(out var iap);
            // The new shop's store is not ready yet, so the purchase fails as unavailable and the
            // price reads "Unavailable".
            shop.BuyWithIAP(shop.GetProduct("sc_pack_1"), record);

            Assert.Equal(new[] { "False PaymentDeclined", "False ProductUnavailable", "False PurchasingUnavailable" }, results);
            Assert.Equal(sc, Credits.GetCreditValue(SC));
            Assert.Equal("Unavailable", iap.GetProductLocalizedPrice(shop.GetProduct("sc_pack_1")));
        }

        [Fact]
        public void AOneTimeProductTheStoreHoldsAsOwnedIsRefusedButABoughtPackCanBeBoughtAgain()
        {
            var pack = TalriDor.Shop.GetProduct("sc_pack_1");
            double sc = Credits.GetCreditValue(SC);
            int since = GameWorld.EventCount;
            var results = new List<string>();
            IAPPurchaseCompleted record = (succeeded, reason) => results.Add(succeeded + " " + reason);

            // Only the first purchase is approved; the second purchase of the same pack is
            // declined, which shows a consumable pack holds no ownership that would block buying
            // again.
            StandardPurchasingModule.TestApprovePurchase("sc_pack_1", GoogleReceipt);
            TalriDor.Shop.BuyWithIAP(pack, record);
            GameWorld.RunUntil(() => results.Count == 1);
            TalriDor.Shop.BuyWithIAP(pack, record);
            GameWorld.RunUntil(() => results.Count == 2);

            // A store over the build's store that also holds the one-time product.
            var iap = StartStore(TPBuildInfo.GetBuildInfo().store);
            iap.PurchaseSucceeded += (sender, e) => results.Add("bought " + e.ProductName);
            iap.PurchaseFailed += (sender, e) => results.Add(e.ProductName + " " + e.FailReason);
            // The first purchase of the one-time product succeeds; the store then holds it as
            // owned.
            StandardPurchasingModule.TestApprovePurchase(OneTime, GoogleReceipt);
            iap.BuyProduct(OneTime);
            GameWorld.RunUntil(() => results.Count == 3);
            int requests = GameWorld.Events("tp_iap_request", since).Count;
            // Buying an owned one-time product fails as a duplicate transaction and sends no new
            // purchase request event.
            iap.BuyProduct(OneTime);

            Assert.Equal(new[] { "True Unknown", "False PaymentDeclined", "bought " + OneTime, OneTime + " DuplicateTransaction" }, results);
            Assert.Equal(requests, GameWorld.Events("tp_iap_request", since).Count);
            GameWorld.RunUntil(() => GameWorld.Events("tp_iap_purchase", since).Count == 2);
            Credits.SetCredits(SC, sc, "test");
        }

        [Fact]
        public void ARealMoneyPurchaseTheStoreNeverAnswersFailsAfterSixtySeconds()
        {
            var results = new List<string>();
            // The store holds every purchase without answering until this is reset in the finally
            // block.
            StandardPurchasingModule.TestHoldPurchases = true;
            try
            {
                TalriDor.Shop.BuyWithIAP(TalriDor.Shop.GetProduct("sc_pack_1"), (succeeded, reason) => results.Add(succeeded + " " + reason));
                // 59 seconds' worth of frames pass with no answer.
                Engine.RunFrames((int)(59f / Engine.FrameDeltaTime));
                Assert.Empty(results);
                // Two more seconds' worth of frames are enough for the sixty-second limit to fail
                // the purchase as unavailable.
                GameWorld.RunUntil(() => results.Count == 1, (int)(2f / Engine.FrameDeltaTime));
            }
            finally
            {
                StandardPurchasingModule.TestHoldPurchases = false;
            }
            Assert.Equal(new[] { "False PurchasingUnavailable" }, results);
        }

        [Fact]
        public void ShopShowsTheStorePriceForRealMoneyAndTheCreditPriceOtherwise()
        {
            // Opens the shop through its button as a player would and reads each item's label by
            // product name.
            GameObject.Find("ShopButton").GetComponent<Button>().onClick.Invoke();
            var popup = ScreenManager.instance.GetShownPopup<ShopPopup>(ShopScreenFlow.SHOP_POPUP_ID);
            var prices = popup.itemsParent.Cast<Transform>().ToDictionary(item => item.name, item => item.GetComponent<Text>().text);
            GameWorld.RunUntil(() => popup.IsShown);
            popup.closeButton.onClick.Invoke();

            // Real-money products show the store's localized price; credit products show the
            // amount and the credit name.
            Assert.Equal(new[] { "$0.99", "$4.99" }, new[] { prices["sc_pack_1"], prices["sc_pack_2"] });
            Assert.Equal("80 playerSC", prices["booster_more_moves"]);
            // The starter bundle is not listed among the shop items.
            Assert.DoesNotContain("bundle_starter_offer", prices.Keys);
            // The wait ends when the popup is no longer shown, so later tests start with no popup
            // open.
            GameWorld.RunUntil(() => ScreenManager.instance.GetShownPopup(ShopScreenFlow.SHOP_POPUP_ID) == null);
        }

        [Fact]
        public void RestoringPurchasesIsRejectedWhereTheStoreCannotRestoreAndResolvesWithNothingToRestore()
        {
            var answers = new List<string>();
            // On the build's Google store, restore is rejected.
            TalriDor.Shop.RestorePurchases().Catch(e => answers.Add("google rejected"));

            var buildInfo = TPBuildInfo.GetBuildInfo();
            // The store is read when the IAP manager is created, so the shop started here stays on
            // Apple after the store is put back.
            buildInfo.store = "apple";
            var apple = StartShop(out _);
            buildInfo.store = "google";
            apple.RestorePurchases().Catch(e => answers.Add("apple before the store is ready rejected"));
            // One frame makes the Apple store ready: a restore before it is rejected, one after it
            // resolves with nothing to restore.
            Engine.Frame();
            apple.RestorePurchases().Then(() => answers.Add("apple, nothing to restore, restored"));

            GameWorld.RunUntil(() => answers.Count == 3);
            Assert.Equal(new[] { "google rejected", "apple before the store is ready rejected", "apple, nothing to restore, restored" }, answers);
        }

        [Fact]
        public void RestoringOnTheAppleStoreRedeliversOwnedOneTimeProductsAsRestoredAndCreditsNoPackTwice()
        {
            // An Apple store with a shop built over it and over TalriDor's wallet, so credits
            // granted here show in the shared balance.
            var iap = StartStore("apple");
            var shop = ShopManager.Create(iap, Credits);
            ((ITPAppComponent)shop).Initialize();
            var delivered = new List<string>();
            iap.PurchaseSucceeded += (sender, e) => delivered.Add(e.ProductName + (e.ProductFromRestore ? " restored" : " bought"));
            double sc = Credits.GetCreditValue(SC);
            int since = GameWorld.EventCount;
            var answers = new List<string>();

            // The receipts are read as the build's store (Google Play) reads them.
            StandardPurchasingModule.TestApprovePurchase("sc_pack_2", GoogleReceipt);
            // Buys the consumable pack first; it must not be redelivered by the restore.
            shop.BuyWithIAP(shop.GetProduct("sc_pack_2"), (succeeded, reason) => answers.Add(succeeded + " " + reason));
            GameWorld.RunUntil(() => answers.Count == 1);
            StandardPurchasingModule.TestApprovePurchase(OneTime, GoogleReceipt);
            iap.BuyProduct(OneTime);
            GameWorld.RunUntil(() => delivered.Count == 2);
            // Resolves after the restore has redelivered the owned one-time product, marked as
            // from restore.
            shop.RestorePurchases().Then(() => answers.Add("restored")).Catch(e => answers.Add("rejected"));
            GameWorld.RunUntil(() => answers.Count == 2);

            Assert.Equal(new[] { "True Unknown", "restored" }, answers);
            Assert.Equal(new[] { "sc_pack_2 bought", OneTime + " bought", OneTime + " restored" }, delivered);
            // SC rose by 550 only once, so the restore did not credit the pack again.
            Assert.Equal(sc + 550, Credits.GetCreditValue(SC));
            GameWorld.RunUntil(() => GameWorld.Events("tp_iap_purchase", since).Count == 3);
            // Sorted so the order of delivery does not matter: the one-time product is logged once
            // as bought and once as restored, and the pack only as bought.
            Assert.Equal(new[] { OneTime + " false", OneTime + " true", "sc_pack_2 false" },
                GameWorld.Events("tp_iap_purchase", since).Select(e => e["product_id"] + " " + e["tpurchase_restore"]).OrderBy(e => e));
            // Puts the balance back to its value before the test.
            Credits.SetCredits(SC, sc, "test");
        }
    }
}
