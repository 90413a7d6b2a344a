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
        const string SC = "playerSC";
        const string MoreMoves = "preGameBooster_MORE_MOVES";
        const string Rainbow = "preGameBooster_RAINBOW";
        const string SavedCredits = "TPObjectSerializer/_TPCreditManager";
        const string SavedCounts = "TPObjectSerializer/_TPProductCount";

        // A Google Play receipt as Unity IAP hands it over (unified receipt around the store's payload).
        const string GoogleReceipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.1\",\"Payload\":"
            + "\"{\\\"json\\\":\\\"{\\\\\\\"purchaseToken\\\\\\\":\\\\\\\"token-1\\\\\\\"}\\\",\\\"signature\\\":\\\"sig\\\"}\"}";

        public ShopTests()
        {
            GameWorld.Start();
        }

        static ICredits Credits => TalriDor.Credits;

        static int EventCount => FirebaseAnalytics.LoggedEvents.Count;

        static List<Dictionary<string, object>> Events(string name, int since)
        {
            return FirebaseAnalytics.LoggedEvents.Skip(since).Where(e => e.Key == name).Select(e => e.Value).ToList();
        }

        static Dictionary<string, double> Saved()
        {
            return TPObjectSerializer.Instance.DeserializeFromJson<Dictionary<string, double>>(PlayerPrefs.GetString(SavedCredits));
        }

        // Another start of a module over the same saved data, built as TalriDor builds it.
        static ICredits StartCredits()
        {
            var credits = new CreditManager(TPObjectSerializer.Instance, TalriDor.RemoteConfig, FenviZo.Instance, new ShopAnalytics(SyriVik.Instance));
            ((ITPAppComponent)credits).Initialize();
            return credits;
        }

        static IShop StartShop()
        {
            var iap = IAPManagerFactory.Create(new ShopAnalytics(SyriVik.Instance));
            iap.Initialize();
            var shop = ShopManager.Create(iap, TalriDor.Credits);
            ((ITPAppComponent)shop).Initialize();
            return shop;
        }

        // The remote-config server holds this value (null: none) once the game fetches again.
        static void FetchRemote(string key, string value)
        {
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
            double sc = Credits.GetCreditValue(SC), moves = Credits.GetCreditValue(MoreMoves);
            int since = EventCount;

            Credits.AddCredits(SC, 30, "test");
            Credits.SubtractCredits(SC, 10, "test");
            Assert.True(Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 20 } }, new Dictionary<string, double> { { MoreMoves, 2 } }, "test"));
            Assert.Equal(new[] { sc, moves + 2 }, new[] { Credits.GetCreditValue(SC), Credits.GetCreditValue(MoreMoves) });
            Credits.SetCredits(MoreMoves, moves, "test");
            Assert.Equal(moves, Credits.GetCreditValue(MoreMoves));

            var logged = Events("tp_virtual_transaction", since);
            Assert.Equal(new[] { "playerSC 30 " + sc, "playerSC -10 " + (sc + 30), MoreMoves + " 2 " + moves, "playerSC -20 " + (sc + 20), MoreMoves + " -2 " + (moves + 2) },
                logged.Select(e => e["transaction_credit"] + " " + e["credit_delta"] + " " + e["credit_current"]));
            Assert.Equal(logged[2]["transaction_id"], logged[3]["transaction_id"]);
            Assert.NotEqual(logged[0]["transaction_id"], logged[1]["transaction_id"]);
        }

        [Fact]
        public void WalletRefusesZeroNegativeOverdraftAndUnknownNamesAndChangesNothing()
        {
            var before = Credits.CreditKeys.ToDictionary(k => k, k => Credits.GetCreditValue(k));
            var one = new Dictionary<string, double> { { MoreMoves, 1 } };

            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.AddCredits(SC, 0, "test"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.SubtractCredits(SC, -5, "test"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Credits.SetCredits(SC, -1, "test"));
            Assert.Throws<InvalidOperationException>(() => Credits.SubtractCredits(SC, before[SC] + 1, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.AddCredits("gold", 5, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.SetCredits("gold", 5, "test"));
            Assert.False(Credits.ExchangeCredits(new Dictionary<string, double> { { SC, before[SC] + 1 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 0 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, -50 } }, one, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.ExchangeCredits(new Dictionary<string, double> { { SC, 1 } }, new Dictionary<string, double> { { "gold", 1 } }, "test"));
            Assert.ThrowsAny<Exception>(() => Credits.AddCredits(new Dictionary<string, double> { { MoreMoves, 1 }, { "gold", 1 } }, "test"));
            Assert.Throws<InvalidOperationException>(() => Credits.SubtractCredits(new Dictionary<string, double> { { SC, 1 }, { MoreMoves, before[MoreMoves] + 1 } }, "test"));

            Assert.Equal(before, Credits.CreditKeys.ToDictionary(k => k, k => Credits.GetCreditValue(k)));
        }

        [Fact]
        public void WalletSavesTenSecondsAfterAChangeOnPauseAndOnShutdownAndTheNextStartLoadsIt()
        {
            double sc = Credits.GetCreditValue(SC);
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);

            Credits.AddCredits(SC, 5, "test");
            Engine.RunFrames(9 * 30);
            Assert.Equal(sc, Saved()[SC]);
            Engine.RunFrames(2 * 30);
            Assert.Equal(sc + 5, Saved()[SC]);

            Credits.AddCredits(SC, 5, "test");
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
            Assert.Equal(sc + 10, Saved()[SC]);

            var next = StartCredits();
            Assert.Equal(sc + 10, next.GetCreditValue(SC));
            next.AddCredits(SC, 5, "test");
            ((ITPAppComponent)next).Shutdown();
            Assert.Equal(sc + 15, Saved()[SC]);

            Credits.SetCredits(SC, sc, "test");
            Credits.ForcePersist();
        }

        [Fact]
        public void StartingCreditsAreTheConfigsThenTheRemoteDefaultsThenTheSavedValues()
        {
            string saved = PlayerPrefs.GetString(SavedCredits);
            FetchRemote("DefaultCredits", "{\"playerSC\": 1234, \"gold\": 9}");
            try
            {
                PlayerPrefs.DeleteKey(SavedCredits);
                var first = StartCredits();
                Assert.Equal(new[] { 1234d, 5d, 0d }, new[] { first.GetCreditValue(SC), first.GetCreditValue("playerLives"), first.GetCreditValue(MoreMoves) });
                Assert.DoesNotContain("gold", first.CreditKeys);

                PlayerPrefs.SetString(SavedCredits, "{\"playerSC\": 42, \"gold\": 3}");
                var next = StartCredits();
                Assert.Equal(new[] { 42d, 5d }, new[] { next.GetCreditValue(SC), next.GetCreditValue("playerLives") });
                Assert.DoesNotContain("gold", next.CreditKeys);
            }
            finally
            {
                PlayerPrefs.SetString(SavedCredits, saved);
                FetchRemote("DefaultCredits", null);
            }
        }
    }
}
