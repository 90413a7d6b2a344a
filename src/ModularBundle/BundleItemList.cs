using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModularBundle
{
    /// <summary>
    /// The icons of the bundle's reward types, looked up by the reward key of the bundle data
    /// ("SC", "Boosts", "WheelSpin", "Lives").
    /// </summary>
    [CreateAssetMenu]
    public class BundleItemList : ScriptableObject
    {
        public List<BundleItemConfig> itemsList = new List<BundleItemConfig>();

        private Dictionary<string, BundleItemConfig> _bundleItens;

        /// <summary>
        /// Built on first access; a duplicate key keeps the last entry.
        /// </summary>
        public Dictionary<string, BundleItemConfig> bundleItens
        {
            get
            {
                if (_bundleItens == null)
                {
                    _bundleItens = new Dictionary<string, BundleItemConfig>();
                    foreach (BundleItemConfig item in itemsList)
                    {
                        if (item != null && !string.IsNullOrEmpty(item.rewardType))
                        {
                            _bundleItens[item.rewardType] = item;
                        }
                    }
                }
                return _bundleItens;
            }
        }
    }

    [Serializable]
    public class BundleItemConfig
    {
        public string rewardType;
        public Sprite icon;
    }
}
