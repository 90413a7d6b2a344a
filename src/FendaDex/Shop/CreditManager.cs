/*
 * Holds the player's balance of each virtual credit in memory, applies checked adds, subtracts,
 * exchanges and direct sets to it, and saves it through the serializer. Initialize builds the
 * balances in three layers, each overwriting the last: defaults from the TPCreditConfig assets,
 * then a JSON object from remote config, then the saved dictionary. Only names found in the assets
 * are accepted at any layer. Every change logs a virtual transaction, raises CreditChangedEvent
 * and starts a 10-second save timer, and pause, focus loss and Shutdown can save sooner.
 * Initialize must run before any method that changes balances, since the timer they start is
 * created there.
 */
namespace FendaDex.Shop
{
    using System;
    using System.Collections.Generic;
    using ConfigsAndSetup;
    using Shop.Internal;
    using FendaDex.Security;
    using UnityEngine;

    internal class CreditManager : ICredits, ITPAppComponent
    {
        // ReSharper disable once InconsistentNaming
        private const string CREDITS_PATH = "TPShop";
        /// <summary>
        /// Storage key the serializer saves and loads the balance dictionary under; changing it
        /// leaves earlier saves unread.
        /// </summary>
        private const string PERSISTENT_CREDITS_KEY = "_TPCreditManager";
        /// <summary>
        /// Remote config key whose value, when not empty, is a JSON object of credit name to amount
        /// that overrides the asset defaults.
        /// </summary>
        private const string REMOTE_CONFIG_CREDITS_KEY = "DefaultCredits";

        // Constants

        private static readonly HashSet<string> validCreditNames = new HashSet<string>();

        /// <summary>
        /// Delay given to the timer created in Initialize: the first change after a save schedules
        /// the next save this many seconds later.
        /// </summary>
        private const float PERSIST_DELAY_IN_SECONDS = 10f;

        /// <summary>
        /// Credit name to current balance. Keys come only from names in the config assets, so any
        /// method that indexes it with another name throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, double> playerCredits;

        private readonly ITPObjectSerializer serializer;
        private readonly IRemoteConfig remoteConfig;

        // Member variables

        private bool initialized;
        private ITimer timer;

        private ITimerFactory timerFactory;
        private IShopAnalytics shopAnalytics;

        internal CreditManager(ITPObjectSerializer serializer, IRemoteConfig remoteConfig, ITimerFactory timerFactory, IShopAnalytics shopAnalytics)
        {
            playerCredits = new Dictionary<string, double>();
            this.serializer = serializer;
            this.remoteConfig = remoteConfig;
            this.timerFactory = timerFactory;
            this.shopAnalytics = shopAnalytics;
        }

        /// <summary>
        /// Loads every TPCreditConfig under Resources/TPShop and adds each credit name to the
        /// static validCreditNames set that AppendCredit filters on. Names are only ever added, so
        /// they outlive Shutdown and later instances.
        /// </summary>
        private IEnumerable<TPCreditConfig> LoadCreditConfigAssets()
        {
            var headers = Resources.LoadAll<TPCreditConfig>(CREDITS_PATH);
            foreach (var header in headers)
            {
                foreach (var serialCredit in header.credits)
                {
                    validCreditNames.Add(serialCredit.Name);
                }
            }
            return headers;
        }

        #region Events

        /// <summary>
        /// Raised with the credit name after each single balance change, so an exchange touching
        /// three credits raises it three times.
        /// </summary>
        public event Action<string> CreditChangedEvent;

        #endregion

        #region ICredits Implementation

        /// <summary>
        /// Live view of the dictionary keys; empty before Initialize and after Shutdown.
        /// </summary>
        public IEnumerable<string> CreditKeys => playerCredits.Keys;

        /// <summary>
        /// There is no separate flag: data counts as unsaved exactly while the save timer runs,
        /// because each change starts it and each save stops it.
        /// </summary>
        private bool HasDirtyData => timer.IsActive;

        /// <summary>
        /// Single-credit add under its own transaction id; the argument checks happen inside
        /// AddCreditsOp.
        /// </summary>
        public void AddCredits(string creditName, double value, string source)
        {
            AddCreditsOp(creditName, value, source, SyriVik.GenerateUniqueString());
            MakeDirty();
        }

        /// <summary>
        /// A value of zero or less, or one above the current balance, throws before the balance
        /// changes.
        /// </summary>
        public void SubtractCredits(string creditName, double value, string source)
        {
            SubtractCreditsOp(creditName, value, source, SyriVik.GenerateUniqueString());
            MakeDirty();
        }

        /// <summary>
        /// Drops every balance, saved or not, and rebuilds from asset and remote defaults.
        /// MakeDirty makes those defaults overwrite the save within ten seconds.
        /// </summary>
        public void LoadDefaultConfigs()
        {
            playerCredits.Clear();
            LoadCreditConfiguration();
            MakeDirty();
        }

        /// <summary>
        /// Resets one credit to its default and keeps the rest. Example: Gold 42 and Gems 7, with a
        /// Gems default of 5. The copy in kept holds Gold 42, the reload sets both credits to their
        /// defaults, then AppendCredits puts Gold back to 42, leaving Gems at 5.
        /// </summary>
        public void LoadDefaultCreditValue(string creditName)
        {
            var kept = new Dictionary<string, double>(playerCredits);
            kept.Remove(creditName);
            playerCredits.Remove(creditName);
            // Reloading writes every configured name, which is why the other balances were copied
            // into kept first and are written back afterwards.
            LoadCreditConfiguration();
            AppendCredits(kept);
            MakeDirty();
        }

        public double GetCreditValue(string creditName)
        {
            // Throws KeyNotFoundException for a name that is not a configured credit.
            return playerCredits[creditName];
        }

        /// <summary>
        /// Returns false and changes nothing when the player cannot pay. Unknown names or amounts
        /// of zero or less throw instead. All adds and subtracts share one transaction id in
        /// analytics.
        /// </summary>
        public bool ExchangeCredits(IDictionary<string, double> toSpend, IDictionary<string, double> toReceive, string source)
        {
            // Passing false leaves the balance check to PlayerHasCredits, so a short balance
            // returns false rather than throwing.
            CheckAmounts(toSpend, false);
            CheckAmounts(toReceive, false);

            // Check if player has enough
            if (!PlayerHasCredits(toSpend))
            {
                FenleLix.Log("[TPCreditManager] Not enough credit to perform transaction. ");
                return false;
            }

            // All operations during this exchange must be part of the same transaction.
            var transactionId = SyriVik.GenerateUniqueString();

            // Give player new credits
            AddCreditsOp(toReceive, source, transactionId);

            // Remove which the player spent
            SubtractCreditsOp(toSpend, source, transactionId);

            MakeDirty();

            return true;
        }

        /// <summary>
        /// Returns true for an empty dictionary and false at the first needed amount above the
        /// balance. Example: needing Gold 50 with 30 held gives false. An unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public bool PlayerHasCredits(IDictionary<string, double> credits)
        {
            if (credits == null)
            {
                throw new System.Exception("Credits cannot be null.");
            }
            foreach (var credit in credits)
            {
                // An amount equal to the balance passes, so spending all of a credit is allowed.
                if (credit.Value > playerCredits[credit.Key])
                {
                    return false;
                }
            }

            // Player has all credits!
            return true;
        }

        /// <summary>
        /// Every entry is checked before any is added, so one bad entry aborts the whole set with
        /// nothing changed. All entries share one transaction id.
        /// </summary>
        public void AddCredits(IDictionary<string, double> credits, string placement)
        {
            CheckAmounts(credits, false);
            var transactionId = SyriVik.GenerateUniqueString();
            foreach (var credit in credits)
            {
                AddCreditsOp(credit.Key, credit.Value, placement, transactionId);
            }

            MakeDirty();
        }

        /// <summary>
        /// Passing true also rejects any overdraft before subtracting, so the set is applied
        /// entirely or not at all.
        /// </summary>
        public void SubtractCredits(IDictionary<string, double> credits, string placement)
        {
            CheckAmounts(credits, true);
            var transactionId = SyriVik.GenerateUniqueString();
            foreach (var credit in credits)
            {
                SubtractCreditsOp(credit.Key, credit.Value, placement, transactionId);
            }

            MakeDirty();
        }

        /// <summary>
        /// Unlike add and subtract, zero is accepted. An unknown name throws from the indexer
        /// before anything changes.
        /// </summary>
        public void SetCredits(string creditName, double value, string placement)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            var oldValue = playerCredits[creditName];
            // Example: old 30 and new 50 give a delta of 20; setting 10 instead gives -20. Either
            // is logged under a fresh transaction id.
            var delta = value - oldValue;

            playerCredits[creditName] = value;

            MakeDirty();

            shopAnalytics.LogVirtualTransaction(SyriVik.GenerateUniqueString(), creditName, oldValue, delta, placement);

            if (CreditChangedEvent != null)
            {
                CreditChangedEvent(creditName);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the timer only if it is idle, so a burst of changes leads to one save ten seconds
        /// after the first change, not after the last.
        /// </summary>
        private void MakeDirty()
        {
            if (!timer.IsActive)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Refuses a whole set of amounts before any balance changes, so that a refused operation
        /// changes nothing: an unknown name, an amount that is not positive or an overdraft.
        /// </summary>
        private void CheckAmounts(IDictionary<string, double> credits, bool spend)
        {
            foreach (var credit in credits)
            {
                if (!playerCredits.ContainsKey(credit.Key))
                {
                    throw new KeyNotFoundException("Unknown credit " + credit.Key);
                }
                if (credit.Value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                if (spend && credit.Value > playerCredits[credit.Key])
                {
                    throw new InvalidOperationException("negative result");
                }
            }
        }

        /// <summary>
        /// The overdraft check reads the current balance, so within an exchange a credit already
        /// raised by the add step is checked against the raised value.
        /// </summary>
        private void SubtractCreditsOp(string creditName, double value, string source, string transactionId)
        {
            // Validate arguments
            FenleLix.Assert(playerCredits.ContainsKey(creditName), String.Format("[TPCreditManager] : invalid credit being subtracted ({0})", creditName), Target.User);

            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            if (value > GetCreditValue(creditName))
            {
                throw new InvalidOperationException("negative result");
            }

            // Perform transaction
            ExchangeCreditsOp(creditName, -value, source, transactionId);
        }

        private void SubtractCreditsOp(IDictionary<string, double> credits, string source, string transactionId)
        {
            foreach (var credit in credits)
            {
                SubtractCreditsOp(credit.Key, credit.Value, source, transactionId);
            }
        }

        /// <summary>
        /// Zero or negative throws; there is no upper bound on the amount added.
        /// </summary>
        private void AddCreditsOp(string creditName, double value, string source, string transactionId)
        {
            // Validate arguments
            FenleLix.Assert(playerCredits.ContainsKey(creditName), String.Format("[TPCreditManager] : invalid credit being added ({0})", creditName), Target.User);

            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            // Perform transaction
            ExchangeCreditsOp(creditName, value, source, transactionId);
        }

        private void AddCreditsOp(IDictionary<string, double> credits, string source, string transactionId)
        {
            foreach (var credit in credits)
            {
                AddCreditsOp(credit.Key, credit.Value, source, transactionId);
            }
        }

        /// <summary>
        /// Shared end point of adds and subtracts, with a negative delta for a subtraction.
        /// Example: balance 100 and delta -30 logs old balance 100 and delta -30, leaving 70.
        /// </summary>
        private void ExchangeCreditsOp(string creditName, double delta, string source, string transactionId)
        {
            // Get the old balance
            var currency = playerCredits[creditName];

            playerCredits[creditName] += delta;

            // Log transaction to analytics
            shopAnalytics.LogVirtualTransaction(transactionId, creditName, currency, delta, source);

            if (CreditChangedEvent != null)
            {
                CreditChangedEvent(creditName);
            }
        }

        #endregion

        #region Serialization
        /// <summary>
        /// The order sets precedence: asset defaults first, then remote values overwrite them.
        /// </summary>
        private void LoadCreditConfiguration()
        {
            LoadAndWriteLocalDefaultValues();
            LoadAndOverwriteWithRemoteDefaultValues();
        }

        private void LoadAndOverwriteWithRemoteDefaultValues()
        {
            string remoteString = remoteConfig.GetValue(REMOTE_CONFIG_CREDITS_KEY);
            // A missing or empty remote value leaves the asset defaults in place.
            if (string.IsNullOrEmpty(remoteString))
            {
                return;
            }

            // Names in the JSON that are not configured are dropped by AppendCredit.
            var deserialiedObj = serializer.DeserializeFromJson<Dictionary<string, double>>(remoteString);
            AppendCredits(deserialiedObj);
        }

        private void LoadAndWriteLocalDefaultValues()
        {
            var creditConfigs = LoadCreditConfigAssets();
            foreach (var creditConfig in creditConfigs)
            {
                foreach (var serializedCredit in creditConfig.credits)
                {
                    AppendCredit(serializedCredit.Name, serializedCredit.Value);
                }
            }

            // Reached when no asset defines any credit. The manager still runs, but every lookup
            // of a credit name will throw.
            if (playerCredits.Keys.Count == 0)
            {
                FenleLix.LogError("When using the Credit Manager must have at least one credit configuration at Resources/TPShop.");
            }
        }

        /// <summary>
        /// Saves even with no pending change and stops the timer so it does not save again. Does
        /// nothing before Initialize or after Shutdown. Also used as the timer's callback.
        /// </summary>
        public void ForcePersist()
        {
            if (!initialized)
            {
                return;
            }

            SerializeAndSaveData();
            if (timer.IsActive)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Saves only when a change is pending, so a pause or focus loss with no changes writes
        /// nothing.
        /// </summary>
        private void Persist()
        {
            if (!initialized || !HasDirtyData)
            {
                return;
            }

            SerializeAndSaveData();
            timer.Stop();
        }

        private void SerializeAndSaveData()
        {
            // The whole dictionary is written each time, not only the changed entries.
            serializer.SerializeAndSave(PERSISTENT_CREDITS_KEY, playerCredits);
            this.Log("Saving credits");
        }

        private void LoadAndWriteDatabaseValues()
        {
            // Saved balances override the defaults; saved names no longer present in any asset are
            // dropped.
            var storedCredits = serializer.LoadAndDeserialize<Dictionary<string, double>>(PERSISTENT_CREDITS_KEY);
            AppendCredits(storedCredits);
        }

        private void AppendCredits(Dictionary<string, double> creditsToAppend)
        {
            if (creditsToAppend == null)
            {
                return;
            }

            foreach (var pair in creditsToAppend)
            {
                AppendCredit(pair.Key, pair.Value);
            }

            // Logs the incoming dictionary as given, including any names the filter dropped.
            this.Log(serializer.SerializeToJson(creditsToAppend));
        }

        private void AppendCredit(string creditName, double creditValue)
        {
            // Names missing from validCreditNames, which LoadCreditConfigAssets fills, are skipped
            // without notice.
            if (!validCreditNames.Contains(creditName))
            {
                return;
            }

            playerCredits[creditName] = creditValue;
        }
        #endregion

        #region Unity Messages

        void ITPAppComponent.Initialize()
        {
            // The timer is created once and reused after a Shutdown followed by another
            // Initialize.
            if (timer == null)
            {
                timer = timerFactory.CreateTimer(PERSIST_DELAY_IN_SECONDS, ForcePersist);
            }
            LoadCreditConfiguration();
            // Saved values load after the defaults so they win. Loading does not call MakeDirty,
            // so nothing is saved until a real change.
            LoadAndWriteDatabaseValues();
            // Set last, so ForcePersist and Persist skip saving until the balances are loaded.
            initialized = true;
        }

        void ITPAppComponent.Shutdown()
        {
            // Must run before Clear and while initialized is still true; otherwise ForcePersist
            // would return without saving.
            ForcePersist();
            playerCredits.Clear();
            // From here the timer callback and Persist do nothing until the next Initialize.
            initialized = false;
        }

        void ITPAppComponent.NotifyAppPause()
        {
            Persist();
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
            Persist();
        }

        bool ITPAppComponent.Initialized()
        {
            return initialized;
        }

        #endregion
    }
}
