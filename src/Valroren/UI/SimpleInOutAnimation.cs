using System;
using System.Collections;
using UnityEngine;

namespace Valroren.UI
{
    /// <summary>
    /// Moves a UI element in (Show) and out (Hide) over a short time, then raises OnFinishedShow
    /// or OnFinishedHide. The entrance plays by itself when the element starts, unless a Show or
    /// Hide was asked for before. Either end is reported on a later frame, never
    /// inside the call that started it.
    /// </summary>
    public class SimpleInOutAnimation : MonoBehaviour
    {
        public float showDuration = 0.3f;
        public float hideDuration = 0.3f;

        public event Action OnFinishedShow;
        public event Action OnFinishedHide;

        private Coroutine _running;

        private bool _played;

        void Start()
        {
            if (!_played)
            {
                Show(0f, false);
            }
        }

        public void Show(float delay, bool immediate)
        {
            Play(delay, immediate ? 0f : showDuration, true);
        }

        public void Hide(float delay, bool immediate)
        {
            Play(delay, immediate ? 0f : hideDuration, false);
        }

        private void Play(float delay, float duration, bool show)
        {
            _played = true;
            if (_running != null)
            {
                StopCoroutine(_running);
            }

            _running = StartCoroutine(Animate(delay, duration, show));
        }

        private IEnumerator Animate(float delay, float duration, bool show)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            Vector3 from = transform.localScale;
            Vector3 to = show ? Vector3.one : Vector3.zero;
            float time = 0f;
            do
            {
                yield return null;
                time += Time.deltaTime;
                float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
                transform.localScale = Vector3.Lerp(from, to, t);
            }
            while (time < duration);

            _running = null;
            Action finished = show ? OnFinishedShow : OnFinishedHide;
            if (finished != null)
            {
                finished();
            }
        }
    }
}
