/*
 * Asset listing credits with default values. CreditManager loads every such asset under
 * Resources/TPShop, registers each Name as a valid credit and uses Value as its starting balance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FendaDex.Shop
{
    [CreateAssetMenu(fileName = "CreditConfig", menuName = "TPConfigs/TPCreditConfig")]
    internal class TPCreditConfig : ScriptableObject
    {
        public List<TPCreditConfigEntry> creditsEnum = new List<TPCreditConfigEntry>();
        public List<TPSerialCredit> credits = new List<TPSerialCredit>();
    }

    [System.Serializable]
    public class TPSerialCredit
    {
        /// <summary>
        /// A name repeated across assets keeps the value loaded last.
        /// </summary>
        public string Name;
        public int Type;
        public double Value;
    }
}
