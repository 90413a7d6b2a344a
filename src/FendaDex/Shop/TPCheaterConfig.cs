/*
 * Asset of cheat-detection limits, where defaultDeltas gives the largest allowed credit change per
 * type for CheaterTracker.CheckTransactionCheater. The constructor makes both lists empty, so a
 * config created in code rather than loaded holds no limits.
 */
namespace FendaDex.Shop
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "CheaterConfig", menuName = "TPConfigs/TPCheaterConfig")]
    public class TPCheaterConfig : ScriptableObject
    {
        public List<TPCheaterConfigMaxDelta> defaultDeltas;
        public List<TPCheaterConfigMaxDeltaPerSession> defaultDeltasPerSession;

        public TPCheaterConfig()
        {
            defaultDeltas = new List<TPCheaterConfigMaxDelta>();
            defaultDeltasPerSession = new List<TPCheaterConfigMaxDeltaPerSession>();
        }
    }

    [System.Serializable]
    public class TPCheaterConfigMaxDelta
    {
        /// <summary>
        /// Matched by exact, case-sensitive equality, and only the first matching entry is used.
        /// </summary>
        public string type;
        // not using value is because Unity sucks
        public float value_;
    }
}
