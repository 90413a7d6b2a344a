/*
 * Flags credit changes that exceed a configured per-type limit by sending an analytics event.
 * Tracker builds one instance lazily and passes it the global credit source. The limit config is
 * loaded from Resources on first use; if the asset is missing, an empty config takes its place and
 * no limit applies. CheckTransactionCheater looks up the limit for a credit type and reports any
 * delta above it. Pause, focus loss and quit each route to the session check.
 */
using System;

namespace FendaDex.Shop
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Keeps track of cheaters action, saving their exploit events for Analytics using.
    /// </summary>
    public class CheaterTracker
    {
        /// <summary>
        /// Shared instance, created on first read of Tracker.
        /// </summary>
        private static CheaterTracker cheaterTracker;

        private ICredits creditManager;

        private TPCheaterConfig cheaterConfig;

        public CheaterTracker(ICredits creditManager)
        {
            creditManager.ThrowIfNull("creditManager");
            this.creditManager = creditManager;
        }

        /// <summary>
        /// The first read builds the instance and runs Init before returning it, so every caller
        /// gets an initialized tracker.
        /// </summary>
        public static CheaterTracker Tracker {
            get {
                if (cheaterTracker == null)
                {
                    cheaterTracker = new CheaterTracker(TalriDor.Credits);
                    cheaterTracker.Init();
                }
                return cheaterTracker;
            }
        }

        private static void CheckSessionCheater()
        {
        }

        public void Init()
        {
            CheckInitialCreditsCheater();
        }

        /// <summary>
        /// Loaded once and cached. If the asset is missing, a fresh config with empty lists is
        /// used, so CheckTransactionCheater finds no entry and sends nothing.
        /// </summary>
        public TPCheaterConfig CheaterConfig {
            get {
                if (cheaterConfig == null){
                    cheaterConfig = Resources.Load("TPShop/TPCheaterConfig") as TPCheaterConfig;
                    if (cheaterConfig == null){
                        cheaterConfig = new TPCheaterConfig();
                    }
                }
                return cheaterConfig;
            }
        }

        /// <summary>
        /// Only the first entry whose type equals the given string is used, and a type without an
        /// entry is never checked. The comparison is strict: with value_ 500, a delta of 500 sends
        /// nothing and 501 sends the event. A negative delta never exceeds a non-negative limit.
        /// </summary>
        public void CheckTransactionCheater(string type, float delta)
        {
            List<TPCheaterConfigMaxDelta> currentList = CheaterConfig.defaultDeltas;
            TPCheaterConfigMaxDelta item = currentList.Find(myItem => myItem.type == type);
            if (item != null)
            {
                float maxDelta = item.value_;
                if (delta > maxDelta)
                {
                    List<AnalyticsParameter> parameters = new List<AnalyticsParameter>();
                    // The event carries no parameters, so it says only that some limit was
                    // exceeded, not which one or by how much.
                    TPSingleton<SyriVik>.Instance.SendEvent("tp_cheater_max_credits", parameters);
                }
            }
        }

        void CheckInitialCreditsCheater()
        {
        }

        /// <summary>
        /// Run as a coroutine, it waits 5 seconds of scaled game time and then sends the event with
        /// no parameters.
        /// </summary>
        IEnumerator SendCheaterEvent()
        {
            yield return new WaitForSeconds(5);
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>();
            TPSingleton<SyriVik>.Instance.SendEvent("tp_cheater_economy_save", parameters);
        }


        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                CheckSessionCheater();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                CheckSessionCheater();
            }
        }

        void OnApplicationQuit()
        {
            CheckSessionCheater();
        }
    }
}
