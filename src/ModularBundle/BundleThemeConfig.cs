/*
 * Holds the bundle themes as assets and looks one up by bundle id. The themes dictionary is built
 * from themesList on first read and then kept, so later edits to the list do not reach it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ModularBundle
{
    [CreateAssetMenu]
    public class BundleThemesList : ScriptableObject
    {
        public List<BundleThemeConfig> themesList;
        
        private Dictionary<string, BundleThemeConfig> _themes;
        public Dictionary<string, BundleThemeConfig> themes
        {
            get
            {
                // An empty or missing id fails the assert and is skipped. When two entries share
                // an id, the later one in the list replaces the earlier.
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

    /// <summary>
    /// The look of one bundle: the HUD button's icon and the popup's sprites and colors. A sprite
    /// left unassigned keeps the popup's own.
    /// </summary>
    [CreateAssetMenu]
    public class BundleThemeConfig : ScriptableObject
    {
        public Sprite buttonIcon;

        [Header("Header")]
        public Color titleColor = Color.white;
        public Sprite headerSprite;
        public Sprite closeButtonSprite;

        [Header("Main content")]
        public Color descriptionColor = Color.white;
        public Sprite backgroundSprite;
        public Sprite mainHolderSprite;
        public Sprite mainHolderHighlight;
        public Sprite discountTagSprite;
        public Color discountTagColor = Color.white;
        public Sprite character;

        [Header("Footer")]
        public Sprite footerOrnamentSprite;
        public Sprite footerSprite;
        public Sprite timerHolderSprite;
        public Color timerTitleColor = Color.white;
        public Color remainingTimeColor = Color.white;
        /// <summary>
        /// Resizes the footer ornament to its sprite's size.
        /// </summary>
        public bool SetNativeSize;

        public const string DEFAULT_BUNDLE_ID = "defaultBundle";
        /// <summary>
        /// New theme assets start with the default id, so two unedited themes share it, and only
        /// the later one stays in BundleThemesList.themes.
        /// </summary>
        public string bundleId = DEFAULT_BUNDLE_ID;
    }
}
