using UnityEngine;
using UnityEngine.UI;

namespace FendaDex
{
    /// <summary>
    /// Blocks every touch with a see-through full-screen overlay drawn above all other canvases,
    /// e.g. while a purchase waits for the store. A waiting prefab, if given, is shown on it.
    /// </summary>
    public static class TPTouchLocker
    {
        private const int OVERLAY_SORTING_ORDER = short.MaxValue;

        private static GameObject overlay;

        /// <summary>
        /// Does nothing while the screen is already locked.
        /// </summary>
        public static void LockScreen(GameObject waitingPrefab = null)
        {
            if (overlay != null)
            {
                return;
            }

            overlay = new GameObject("TPTouchLocker");
            Object.DontDestroyOnLoad(overlay);

            var canvas = overlay.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = OVERLAY_SORTING_ORDER;

            var blocker = overlay.AddComponent<Image>();
            blocker.color = new Color(0f, 0f, 0f, 0f);
            blocker.raycastTarget = true;

            if (waitingPrefab != null)
            {
                Object.Instantiate(waitingPrefab, overlay.transform);
            }
        }

        /// <summary>
        /// Does nothing while the screen is not locked.
        /// </summary>
        public static void UnlockScreen()
        {
            if (overlay == null)
            {
                return;
            }

            Object.Destroy(overlay);
            overlay = null;
        }
    }
}
