using System.Collections.Generic;
using UnityEngine;

namespace ModularBundle
{
    [CreateAssetMenu]
    public class BundleThemesList : ScriptableObject
    {
        public List<BundleThemeConfig> themesList;
        
        private Dictionary<string, BundleThemeConfig> _themes;
        /// <summary>
        /// Built lazily on first access and cached, so later edits to themesList are not picked up.
        /// Entries without an id are skipped after the assert, and a duplicate id keeps the last
        /// entry.
        /// </summary>
        public Dictionary<string, BundleThemeConfig> themes
        {
            get
            {
                if (_themes == null)
                {
                    _themes = new Dictionary<string, BundleThemeConfig>();
                    foreach (BundleThemeConfig config in themesList)
                    {
                        FendaDex.FenleLix.Assert(!string.IsNullOrEmpty(config.bundleId), "Theme does not have a valid id");
                        if (!string.IsNullOrEmpty(config.bundleId))
                        {
                            _themes[config.bundleId] = config;
                        }
                    }
                }
                return _themes;
            }
        }
    }

    [CreateAssetMenu]
    public class BundleThemeConfig : ScriptableObject
    {
        public Sprite buttonIcon;

        /// <summary>
        /// Ids not set in the asset fall back to this default, so several such configs collide on
        /// one key.
        /// </summary>
        public const string DEFAULT_BUNDLE_ID = "defaultBundle";
        public string bundleId = DEFAULT_BUNDLE_ID;
    }
}
