using System;
using System.Collections;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Base of every screen, popup and banner that ScreenManager shows. Show waits showTime (at
    /// least one frame) before OnShow, so handlers added right after the show call still run.
    /// Hide raises OnBeginHide at once and OnHide after hideTime, then destroys the object.
    /// While shown, the screen owns one back-key entry: the back key raises OnBackKey, or hides
    /// the screen when nobody listens.
    /// </summary>
    public class TPScreenBase : MonoBehaviour
    {
        public float showTime = 0.25f;
        public float hideTime = 0.25f;

        public event Action OnShow;
        public event Action OnHide;
        public event Action OnBeginHide;
        public event Action OnBackKey;

        public bool IsShown { get; private set; }
        public bool IsHiding { get; private set; }

        private bool _backKeyRegistered;

        public virtual void Show(Action callback = null)
        {
            gameObject.SetActive(true);
            RegisterBackKey();
            StartCoroutine(ShowRoutine(callback));
        }

        public void Hide()
        {
            Hide(0f, false);
        }

        /// <summary>
        /// Waits delay seconds, then plays the hide (skipped when immediate). A second call while
        /// hiding is ignored.
        /// </summary>
        public void Hide(float delay, bool immediate)
        {
            if (IsHiding)
            {
                return;
            }

            IsHiding = true;
            DeRegisterBackKey();

            if (OnBeginHide != null)
            {
                OnBeginHide();
            }

            if (delay <= 0f && immediate)
            {
                FinishHide();
            }
            else
            {
                StartCoroutine(HideRoutine(delay, immediate));
            }
        }

        private IEnumerator ShowRoutine(Action callback)
        {
            if (showTime > 0f)
            {
                yield return new WaitForSeconds(showTime);
            }
            else
            {
                yield return null;
            }

            if (IsHiding)
            {
                yield break;
            }

            IsShown = true;

            if (callback != null)
            {
                callback();
            }

            if (OnShow != null)
            {
                OnShow();
            }
        }

        private IEnumerator HideRoutine(float delay, bool immediate)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            if (!immediate && hideTime > 0f)
            {
                yield return new WaitForSeconds(hideTime);
            }

            FinishHide();
        }

        private void FinishHide()
        {
            IsShown = false;
            gameObject.SetActive(false);

            if (OnHide != null)
            {
                OnHide();
            }

            Destroy(gameObject);
        }

        private void RegisterBackKey()
        {
            if (!_backKeyRegistered)
            {
                _backKeyRegistered = true;
                TPBackKeyManager.RegisterBackKeyEvent(HandleBackKey);
            }
        }

        private void DeRegisterBackKey()
        {
            if (_backKeyRegistered)
            {
                _backKeyRegistered = false;
                TPBackKeyManager.DeRegisterBackKeyEvent();
            }
        }

        /// <summary>
        /// A screen destroyed while shown (its scene unloaded) drops its entry from a manager that
        /// lives on.
        /// </summary>
        private void OnDestroy()
        {
            if (_backKeyRegistered && FindObjectOfType<TPBackKeyManager>() != null)
            {
                DeRegisterBackKey();
            }
        }

        /// <summary>
        /// The back-key manager has already popped this entry; it is pushed again when the
        /// listeners leave the screen open.
        /// </summary>
        private void HandleBackKey()
        {
            _backKeyRegistered = false;

            if (OnBackKey == null)
            {
                Hide();
                return;
            }

            OnBackKey();

            if (this != null && !IsHiding)
            {
                RegisterBackKey();
            }
        }
    }
}
