/*
 * Provides no-argument helpers that destroy or disable the object or its parent, plus a clip-end
 * signal. AnimationEnded raises a flag and the OnAnimationEnded event, and Update clears the flag
 * after timeToResetClipEndedFlag seconds, so code that polls the flag sees it only briefly.
 */
using UnityEngine;
using System;

namespace FendaDex
{
    public class DefaultAnimActions : MonoBehaviour {
        public bool animationClipEnded { get; protected set; }

        public delegate void OnAnimationendedHandler();
        public event OnAnimationendedHandler OnAnimationEnded;

        /// <summary>
        /// Seconds since the last AnimationEnded call; it grows every frame and only AnimationEnded
        /// sets it back to zero.
        /// </summary>
        private float timeCounter;
        public float timeToResetClipEndedFlag = 0.1f;

        public void DestroyParent()
        {
            Destroy( this.transform.parent.gameObject );
        }

        public void DestroyObject()
        {
            try
            {
                Destroy( this.gameObject );
            }
            catch (Exception)
            {
                Debug.LogWarning("[Default AnimationAction]: Object Already deleted");
            }
        }

        public void ClearEvents()
        {
            OnAnimationEnded = null;
        }

        public void DestroyDelayed( float delay )
        {
            FenviZo.RunWithDelay(delay, () =>
            {
                DestroyObject();
            });
        }

        public void DisableGameObject()
        {
            this.gameObject.SetActive( false );
        }

        public void AnimationEnded()
        {
            this.animationClipEnded = true;
            timeCounter = 0;
            if (OnAnimationEnded != null)
            {
                OnAnimationEnded();
            }
        }

        public void ResetClipEndedFlag()
        {
            this.animationClipEnded = false;
        }

        void Update()
        {
            timeCounter += Time.deltaTime;
            // With the default 0.1, the flag stays true for about 0.1 seconds of frames after
            // AnimationEnded, unless ResetClipEndedFlag clears it sooner.
            if(animationClipEnded  && timeCounter >= timeToResetClipEndedFlag)
            {
                this.animationClipEnded = false;
            }
        }

        void OnDisable()
        {
            // Disabling drops every subscriber, so listeners must subscribe again after the object
            // is re-enabled.
            OnAnimationEnded = null;
        }

    }
}
