/*
 * Keeps the player's balance of each credit type in memory, seeds it from saved data, remote
 * config and Resources assets, and writes it back after a delay. Initialize creates the save timer
 * and must run before any balance change, because every change starts that timer. When the timer
 * fires, and on pause, lost focus, shutdown or ForcePersist, the whole dictionary is serialized.
 * Adds and subtracts share one private path that updates the balance, submits a transaction
 * analytics record and raises CreditChangedEvent for each type. A type can be used only once it
 * has a balance entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FendaDex.ConfigsAndSetup;
using FendaDex.Shop.Internal;

namespace FendaDex.Shop
{
    /// <summary>
    /// Has the responsibility to:
    /// - Parse and load TPCreditConfig from Resources
    /// - In runtime append with TPCreditConfigs defined on remote configs
    /// - Provide default raw credit values
    /// - Add, Subtract and Exchange credits and broadcast
    /// it's state changes through out the game using events.
    /// </summary>
    internal class TPCreditManager : ICredits, ITPAppComponent
    {
        const string CREDITS_PATH = "TPShop";
        const string PERSISTENT_CREDITS_KEY = "_TPCreditManager";
        const string REMOTE_CONFIG_CREDITS_KEY = "DefaultCredits";
        
        /// <summary>
        /// Seconds between the first unsaved change and the automatic save.
        /// </summary>
        private const float PERSIST_DELAY_IN_SECONDS = 10;

        /// <summary>
        /// Holds every defined TPCreditType value; AppendCredit uses it to drop integer casts that
        /// name no member.
        /// </summary>
        static readonly HashSet<TPCreditType> validCreditTypes =
            new HashSet<TPCreditType>(Enum.GetValues(typeof(TPCreditType)).Cast<TPCreditType>());

        /// <summary>
        /// Balances keyed by type. Reading or changing a type with no entry throws through the
        /// dictionary indexer, so every usable type must be loaded first.
        /// </summary>
        readonly Dictionary<TPCreditType, double> playerCredits = new Dictionary<TPCreditType, double>();
        readonly ITPObjectSerializer serializer;
        readonly IRemoteConfig remoteConfig;

        bool initialized;

        
        /* Don't track this property in analytics, it is not member of the public interface but a
        concrete implementation detail. */
        [Obsolete("Use TalriDor.Credits instead.")]
        public static TPCreditManager Instance => (TPCreditManager)TalriDor.Credits;

        private ITimer timer;

        private readonly ITimerFactory timerFactory;

        internal TPCreditManager(ITPObjectSerializer serializer, IRemoteConfig remoteConfig, ITimerFactory timerFactory)
        {
            this.serializer = serializer;
            this.remoteConfig = remoteConfig;
            this.timerFactory = timerFactory;
        }

        #region Credit Events
        /// <summary>
        /// Use this event to subscribe to credit transactions.
        /// </summary>
        public event Action<TPCreditType> CreditChangedEvent;
        #endregion
        
        #region ITPCreditManager Implementation

        public IEnumerable<TPCreditType> CreditKeys => this.playerCredits.Keys;

        public void AddCredits(TPCreditType type, double value, string source)
        {
            this.AddCreditsOp(type, value, source, SyriVik.GenerateUniqueString());
            this.MakeDirty();
        }

        /// <summary>
        /// The timer runs only between an unsaved change and the next save, so whether it is
        /// running serves as the dirty flag.
        /// </summary>
        private bool HasDirtyData => this.timer.IsActive;

        public void SubtractCredits(TPCreditType type, double value, string source)
        {
            this.SubtractCreditsOp(type, value, source, SyriVik.GenerateUniqueString());
            this.MakeDirty();
        }

        /// <summary>
        /// Drops every balance, including values loaded from saved data, and rebuilds from remote
        /// config and assets only.
        /// </summary>
        public void LoadDefaultConfigs()
        {
            this.playerCredits.Clear();
            LoadCreditConfiguration();
            this.MakeDirty();
        }

        /// <summary>
        /// AppendCredit skips types already present, so removing only this type makes the reload
        /// restore only it. The value comes from remote config if the type is listed there,
        /// otherwise from the assets.
        /// </summary>
        public void LoadDefaultCreditValue(TPCreditType type)
        {
            this.playerCredits.Remove(type);
            LoadCreditConfiguration();
            this.MakeDirty();
        }

        public double GetCreditValue(TPCreditType type)
        {
            return this.playerCredits[type];
        }

        public bool ExchangeCredits(IDictionary<TPCreditType, double> toSpend, IDictionary<TPCreditType, double> toReceive, string source)
        {
            // Balances are checked before anything changes. Received credits are then added and
            // spent credits subtracted, all under one transaction ID.
            if (!PlayerHasCredits(toSpend))
            {
                FenleLix.Log("[TPCreditManager] Not enough credit to perform transaction. ");
                return false;
            }
            var transactionID = SyriVik.GenerateUniqueString();
            AddCreditsOp(toReceive, source, transactionID);
            SubtractCreditsOp(toSpend, source, transactionID);
            this.MakeDirty();
            return true;
        }

        public bool PlayerHasCredits(IDictionary<TPCreditType, double> credits)
        {
            if (credits == null)
                throw new Exception("Credits cannot be null.");

            // Each requested type must hold at least the asked amount. The indexer throws for a
            // type with no balance entry, and an empty dictionary returns true.
            return credits.All(credit => this.playerCredits[credit.Key] >= credit.Value);
        }

        public void AddCredits(IDictionary<TPCreditType, double> credits, string placement)
        {
            var transactionId = SyriVik.GenerateUniqueString();
            foreach (var credit in credits)
            {
                this.AddCreditsOp(credit.Key, credit.Value, placement, transactionId);
            }
            this.MakeDirty();
        }

        public void SubtractCredits(IDictionary<TPCreditType, double> credits, string placement)
        {
            var transactionId = SyriVik.GenerateUniqueString();
            foreach (var credit in credits)
            {
                this.SubtractCreditsOp(credit.Key, credit.Value, placement, transactionId);
            }
            this.MakeDirty();
        }
        
        public void SetCredits(TPCreditType type, double value, string placement)
        {
            // Zero is allowed here, unlike in the add and subtract paths, which need a positive
            // amount.
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");

            var oldAmount = this.playerCredits[type];
            // The recorded delta is signed: setting a balance of 100 to 40 records old amount 100
            // and delta -60.
            var delta = value - oldAmount;
            this.playerCredits[type] = value;
            this.MakeDirty();
            var tpVirtualTransactionAnalytics = new TPVirtualTransactionAnalytics(SyriVik.GenerateUniqueString(), type.ToString(), oldAmount, delta, placement);
            tpVirtualTransactionAnalytics.Submit();
            this.CreditChangedEvent?.Invoke(type);
        }

        private void MakeDirty()
        {
            // Start is called only when the timer is idle, so a burst of changes leads to a single
            // save, one delay after the first of them.
            if (!this.timer.IsActive)
            {
                this.timer.Start();
            }
        }

        #endregion


        private void SubtractCreditsOp(TPCreditType type, double value, string source, string transactionID)
        {
            FenleLix.Assert(this.playerCredits.ContainsKey(type), $"[TPCreditManager] : invalid credit being added ({type})");

            // Amounts must be positive and no larger than the balance. With a balance of 50,
            // subtracting 50 leaves 0, while 51 throws.
            if (value <= 0)
                throw new ArgumentOutOfRangeException("value");

            if (value > GetCreditValue(type))
                throw new InvalidOperationException("negative result");
            
            ExchangeCreditsOp(type, -value, source, transactionID);
        }

        private void SubtractCreditsOp(IDictionary<TPCreditType, double> credits, string source, string transactionID)
        {
            foreach (var credit in credits)
            {
                this.SubtractCreditsOp(credit.Key, credit.Value, source, transactionID);
            }
        }

        private void AddCreditsOp(TPCreditType type, double value, string source, string transactionID)
        {
            FenleLix.Assert(this.playerCredits.ContainsKey(type), $"[TPCreditManager] : invalid credit being added ({type})");

            if (value <= 0)
                throw new ArgumentOutOfRangeException("value");

            this.ExchangeCreditsOp(type, value, source, transactionID);
        }

        private void AddCreditsOp(IDictionary<TPCreditType, double> credits, string source, string transactionID)
        {
            foreach (var credit in credits)
            {
                this.AddCreditsOp(credit.Key, credit.Value, source, transactionID);
            }
        }

        /// <summary>
        /// Shared end point of every add and subtract, with a negative delta for subtractions. Each
        /// call submits its own analytics record and raises its own event, so a transaction over
        /// several types raises one event per type.
        /// </summary>
        void ExchangeCreditsOp(TPCreditType type, double delta, string source, string transactionID)
        {
            var oldAmount = this.playerCredits[type];
            this.playerCredits[type] += delta;
            
            var tpVirtualTransactionAnalytics = new TPVirtualTransactionAnalytics(transactionID, type.ToString(), oldAmount, delta, source);
            FenleLix.Log(tpVirtualTransactionAnalytics.ToString());
            tpVirtualTransactionAnalytics.Submit();
            this.CreditChangedEvent?.Invoke(type);
        }

        void LoadCreditConfiguration()
        {
            // Remote values load before asset values, and AppendCredit keeps the first value for
            // each type, so remote config overrides the asset defaults.
            LoadRemoteConfigCreditValues();
            LoadDefaultCreditValues();
        }

        void LoadRemoteConfigCreditValues()
        {
            var creditsAsString = this.remoteConfig.GetValue(REMOTE_CONFIG_CREDITS_KEY);
            if (string.IsNullOrEmpty(creditsAsString))
            {
                return;
            }

            var credits = this.serializer.DeserializeFromJson<Dictionary<string, double>>(creditsAsString);
            
            this.AppendCredits(credits);
        }

        void LoadDefaultCreditValues()
        {
            var creditConfigAssets = LoadCreditConfigAssets();
            // Asset entries are cast to TPCreditType; numbers that name no member are filtered out
            // in AppendCredit.
            foreach (var creditConfigAsset in creditConfigAssets)
                foreach (var credit in creditConfigAsset.credits)
                    this.AppendCredit((TPCreditType)credit.Type, credit.Value);

            // At this point the keys include saved, remote and asset values, so this fires only
            // when none of them supplied a type.
            if (this.playerCredits.Keys.Count == 0)
                FenleLix.LogError("When using the Credit Manager must have at least one credit configuration at Resources/TPShop.");
        }

        public void ForcePersist()
        {
            // After Shutdown the dictionary has been cleared and this flag is false, so the
            // cleared dictionary is not written over stored balances.
            if (!this.initialized)
            {
                return;
            }
            
            // Writes even when nothing changed, then stops the timer so the pending delayed save
            // does not write again.
            this.SerializeAndSaveData();
            
            if (this.timer.IsActive)
            {
                this.timer.Stop();
            }
        }
        
        void Persist()
        {
            // Unlike ForcePersist, skips the write when no change is pending.
            if (!this.initialized || !this.HasDirtyData)
            {
                return;
            }
            
            this.SerializeAndSaveData();
            this.timer.Stop();
        }

        private void SerializeAndSaveData()
        {
            this.serializer.SerializeAndSave(PERSISTENT_CREDITS_KEY, this.playerCredits);
            this.Log("Saving credits");
        }

        void Load()
        {
            // Saved keys are type names; AppendCredits ignores a null result.
            var storedCredits = this.serializer.LoadAndDeserialize<Dictionary<string, double>>(PERSISTENT_CREDITS_KEY);
            this.AppendCredits(storedCredits);
        }

        void AppendCredits(Dictionary<string, double> creditsToAppend)
        {
            if (creditsToAppend == null)
                return;

            foreach (var creditKeyAsString in creditsToAppend)
            {
                // Enum.Parse throws for a name that is not a member of the enum, and the exception
                // propagates out of the load.
                var creditKey = (TPCreditType)Enum.Parse(typeof(TPCreditType), creditKeyAsString.Key);
                this.AppendCredit(creditKey, creditKeyAsString.Value);
            }
            
            this.Log(this.serializer.SerializeToJson(creditsToAppend));
        }

        void AppendCredit(TPCreditType creditType, double creditValue)
        {
            if (!validCreditTypes.Contains(creditType))
                return;

            // The first value wins. Called in Initialize's order, this gives saved data priority
            // over remote config, and remote config priority over assets.
            if (playerCredits.ContainsKey(creditType))
                return;

            playerCredits.Add(creditType, creditValue);
        }

        static IEnumerable<TPCreditConfig> LoadCreditConfigAssets()
        {
            return Resources.LoadAll<TPCreditConfig>(CREDITS_PATH);
        }
        
        #region ITPAppComponent Implementation
        void ITPAppComponent.Initialize()
        {
            if (this.timer == null)
            {
                // The timer is created once and kept across Shutdown and a later Initialize; when
                // it fires it calls ForcePersist.
                this.timer = this.timerFactory.CreateTimer(PERSIST_DELAY_IN_SECONDS, this.ForcePersist);
            }
            
            // Saved balances load first, so they take priority over the configured defaults loaded
            // next.
            this.Load();
            this.LoadCreditConfiguration();
            this.initialized = true;
        }

        void ITPAppComponent.Shutdown()
        {
            this.ForcePersist();
            this.playerCredits.Clear();
            this.initialized = false;
        }

        void ITPAppComponent.NotifyAppPause()
        {
            this.Persist();
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
            this.Persist();
        }
        
        bool ITPAppComponent.Initialized() => this.initialized;
        #endregion
    }
}
