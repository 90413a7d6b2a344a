/*
 * A 5-second countdown view for a rewarded ad. Show activates it and runs a coroutine that updates
 * the text and progress bar each frame. CloseVideo sets a click flag: a click during the countdown
 * ends it early with no reward, and a click after the countdown dismisses the view with a reward.
 * The callback then gets the context and the reward flag, and the view hides itself.
 */
using System.Collections;

namespace FendaDex.Ads
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class TPIncentivizedDummyAd : MonoBehaviour
    {
        public Text timeRemaining;
        public Image progressBar;

        private const float AD_TIME = 5f;

        /// <summary>
        /// Shared between CloseVideo and the coroutine; it is reset at the start of each showing.
        /// </summary>
        private bool ButtonClicked;

        public void CloseVideo()
        {
            ButtonClicked = true;
        }

        public void Show(AdContextKey context, Action<AdContextKey, bool> callback)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowAdvertisementPopup(context, callback));
        }

        private void Start()
        {
            // Starts hidden until Show activates it.
            gameObject.SetActive(false);
        }

        private IEnumerator ShowAdvertisementPopup(AdContextKey context, Action<AdContextKey, bool> callback)
        {
            var time = AD_TIME;
            ButtonClicked = false;
            bool adInterrupted = false;
            timeRemaining.text = AD_TIME.ToString("00");
            while (time >= 0)
            {
                // Unscaled time keeps the countdown running while the game's time scale is 0.
                time -= Time.unscaledDeltaTime;
                progressBar.fillAmount = time / AD_TIME;
                // "00" rounds to two digits, so 4.3 seconds shows "04" and 4.6 seconds shows "05".
                timeRemaining.text = time.ToString("00");
                if (ButtonClicked)
                {
                    adInterrupted = true;
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            timeRemaining.text = "OK!";

            // After an early close the flag is already true, so the coroutine goes straight on.
            yield return new WaitUntil(() => ButtonClicked);

            // A reward is due only when the countdown ran to the end.
            callback(context, !adInterrupted);

            gameObject.SetActive(false);
        }
    }
}
