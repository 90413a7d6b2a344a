using System;
using System.Collections.Generic;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// The remote-config values shipped with the game (Resources/TPRemoteConfigDefaults): one JSON
    /// string per key. A fetched value overrides the shipped one.
    /// </summary>
    public class TPRemoteConfigDefaults : ScriptableObject
    {
        public List<TPRemoteConfigDefaultEntry> entries = new List<TPRemoteConfigDefaultEntry>();
    }

    [Serializable]
    public class TPRemoteConfigDefaultEntry
    {
        public string key;
        public string value;
    }
}
