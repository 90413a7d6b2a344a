/*
 * Shows a full-screen loading cover and removes it once: Hide either destroys the object at once
 * or hands its CanvasGroup to a coroutine that lowers alpha each frame and then destroys it.
 */
using System.Collections;
using FendaDex;
using UnityEngine;

namespace Valroren
{
    /// <summary>
    /// The game's loading screen: a canvas whose CanvasGroup covers the screen. Show makes it
    /// opaque; Hide fades it out over fadeOutDuration (unscaled time) and then destroys it.
    /// </summary>
    public class LoadingScreen : LoadingScreenBase
    {
        public float fadeOutDuration = 0.3f;

        /// <summary>
        /// Set by the first Hide, so later calls return at once and cannot start a second fade or
        /// Destroy.
        /// </summary>
        private bool hiding;

        public override void Show()
        {
            gameObject.SetActive(true);
            var canvasGroup = GetComponentInChildren<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
        }

        public override void Hide()
        {
            if (hiding)
            {
                return;
            }

            hiding = true;
            var canvasGroup = GetComponentInChildren<CanvasGroup>();
            // StartCoroutine cannot run on an inactive object, so that case and a fade with no
            // duration or no CanvasGroup skip straight to Destroy.
            if (canvasGroup == null || fadeOutDuration <= 0f || !isActiveAndEnabled)
            {
                Destroy(gameObject);
                return;
            }

            StartCoroutine(FadeOut(canvasGroup));
        }

        private IEnumerator FadeOut(CanvasGroup canvasGroup)
        {
            var startAlpha = canvasGroup.alpha;
            // Unscaled time keeps the fade going while timeScale is 0. For example, with 0.3 s and
            // a start alpha of 1, alpha is about 0.5 at 0.15 s.
            for (var time = 0f; time < fadeOutDuration; time += Time.unscaledDeltaTime)
            {
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, time / fadeOutDuration);
                yield return null;
            }

            // The loop stops before time reaches fadeOutDuration, so the last lerp never reaches
            // 0.
            canvasGroup.alpha = 0f;
            Destroy(gameObject);
        }
    }
}
