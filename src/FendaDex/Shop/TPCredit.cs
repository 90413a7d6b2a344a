/*
 * Declares serializable data holders for credits: a bundle wrapping a list of TPSerialCredit, a
 * string key with an integer value, and a named float limit per session.
 */
using System;
using System.Collections.Generic;
using FendaDex.DataStructures;


namespace FendaDex.Shop
{
    /// <summary>
    /// Represents the ensemble of credits, normally consumed and acquired
    /// </summary>
    [Serializable]
    public class TPCreditBundle
    {
        public List<TPSerialCredit> credits = new List<TPSerialCredit>();
    }

    [Serializable]
    internal class TPCreditConfigEntry
    {
        public string key = string.Empty;
        public int val;
    }

    [Serializable]
    public class TPCheaterConfigMaxDeltaPerSession
    {
        public string name;
        public float value_;
    }
}
