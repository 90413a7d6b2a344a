using FendaDex;
using Match3;
using UnityEngine;

namespace ModularBundle
{
    /// <summary>
    /// The purchase result popup of a bundle offer: the shop's feedback popup showing the bundle's
    /// icon (its theme's button icon).
    /// </summary>
    public class ModularBundleFeedbackPopup : ShopFeedbackPopup
    {
        public void SetFeedbackType(bool successfulTransaction, ModularBundleConfig bundleConfig)
        {
            Sprite bundleIcon = null;
            BundleThemesList themesList = Resources.Load<BundleThemesList>(Utils.MergePath("Bundles", "bundleThemesList"));
            BundleThemeConfig theme;
            if (themesList != null && bundleConfig != null && !string.IsNullOrEmpty(bundleConfig.bundleID) &&
                themesList.themes.TryGetValue(bundleConfig.bundleID, out theme))
            {
                bundleIcon = theme.buttonIcon;
            }

            SetFeedbackType(successfulTransaction, bundleIcon);
        }
    }
}
