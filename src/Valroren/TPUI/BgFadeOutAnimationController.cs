using System;
using System.Collections;
using UnityEngine;

namespace Valroren.TPUI
{
    /// <summary>
    /// Fades the board's background out after a win. It starts when its GameObject is activated
    /// and raises OnAnimationFinished once the fade (duration seconds, at least one frame) ends.
    /// </summary>
    public class BgFadeOutAnimationController : MonoBehaviour
    {
        public float duration = 0.5f;

        public CanvasGroup canvasGroup;

        public event Action OnAnimationFinished;

        void OnEnable()
        {
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            float time = 0f;
            do
            {
                yield return null;
                time += Time.deltaTime;
                if (canvasGroup != null)
                {
                    canvasGroup.alpha = duration > 0f ? 1f - Mathf.Clamp01(time / duration) : 0f;
                }
            }
            while (time < duration);

            if (OnAnimationFinished != null)
            {
                OnAnimationFinished();
            }
        }
    }
}
