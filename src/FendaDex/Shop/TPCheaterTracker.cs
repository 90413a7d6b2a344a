/*
 * Watches credit changes for amounts above configured limits. A shared instance is created on the
 * first read of CheaterTracker and bound to TalriDor.Credits. Its config is loaded lazily from the
 * resource TPShop/TPCheaterConfig, with a default TPCheaterConfig used when that resource is
 * absent. CheckTransactionCheater looks up the limit for a transaction type and sends the
 * tp_cheater_max_credits analytics event when a delta exceeds it.
 */
using System.Collections;
using System.Collections.Generic;
using FendaDex;
using UnityEngine;

namespace FendaDex.Shop
{
    /// <summary>
    /// Tracks user's attempt to cheat the economy
    /// </summary>
    public class TPCheaterTracker
    {
        /// <summary>
        /// The shared instance behind CheaterTracker, null until first read.
        /// </summary>
        static TPCheaterTracker cheaterTracker;

        ICredits creditManager;
        TPCheaterConfig cheaterConfig;

        public TPCheaterTracker(ICredits creditManager)
        {
            creditManager.ThrowIfNull("creditManager");

            this.creditManager = creditManager;
        }

        /// <summary>
        /// Created on the first read, with Init called on it; later reads return the same object.
        /// </summary>
        public static TPCheaterTracker CheaterTracker
        {
            get
            {
                if (cheaterTracker == null)
                {
                    cheaterTracker = new TPCheaterTracker(TalriDor.Credits);
                    cheaterTracker.Init();
                }
                return cheaterTracker;
            }
        }

        static void CheckSessionCheater()
        {
        }

        public void Init()
        {
            CheckInitialCreditsCheater();
        }

        public TPCheaterConfig CheaterConfig
        {
            get
            {
                if (cheaterConfig == null)
                {
                    // The result is cached, including the default fallback, so the resource lookup
                    // happens at most once per tracker.
                    cheaterConfig = Resources.Load("TPShop/TPCheaterConfig") as TPCheaterConfig;

                    if (cheaterConfig == null)
                    {
                        // No cheater config is on the resources, use the default settings
                        cheaterConfig = new TPCheaterConfig();
                    }
                }

                return cheaterConfig;
            }
        }

        /// <summary>
        /// Checks for anyone who use creditManager.AddCredits or creditManager.RemoveCredits to cheat
        /// Recording if any operation put credits over certain amount
        /// </summary>
        /// <param name="delta">the amount of credits delta</param>
        public void CheckTransactionCheater(string type, float delta)
        {
            List<TPCheaterConfigMaxDelta> confDeltas = CheaterConfig.defaultDeltas;
            // Find returns the first entry whose type matches. When no entry matches, the type has
            // no limit and nothing is sent.
            TPCheaterConfigMaxDelta pair = confDeltas.Find(delegate (TPCheaterConfigMaxDelta myItem)
            {
                return myItem.type == type;
            });

            if (pair != null)
            {
                float maxDelta = pair.value_;

                // The comparison is strictly greater. With value_ 100, a delta of 150 sends the
                // event and a delta of 100 does not; a negative delta never exceeds a limit of
                // zero or more.
                if (delta > maxDelta)
                {
                    var parameters = new Dictionary<string, string>();
                    // The event carries no parameters, so neither the type nor the delta is
                    // recorded.
                    TPSingleton<SyriVik>.Instance.SendEvent("tp_cheater_max_credits", parameters);
                }
            }
        }

        void CheckInitialCreditsCheater()
        {
        }

        /// <summary>
        /// Waits 5 seconds of scaled game time, then sends tp_cheater_economy_save with no
        /// parameters. It must run as a coroutine for the wait to take place.
        /// </summary>
        IEnumerator SendCheaterEvent()
        {
            yield return new WaitForSeconds(5);

            var parameters = new Dictionary<string, string>();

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
