/*
 * Plays a fake ad as a countdown popup and reports back once it is dismissed. Start hides the
 * object; Show activates it and runs a coroutine that counts adTime down in unscaled time,
 * updating the text and progress bar each frame. CloseVideo sets a flag that either cuts the
 * countdown short or dismisses the finished popup, and the callback then learns whether the full
 * time ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex.Ads.Common
{
    public class TPDummyAd : MonoBehaviour
    {
#pragma warning disable 649
        public float adTime = 5f;
        public Text timeRemaining;
        public Image progressBar;
#pragma warning restore 649

        private bool ButtonClicked = false;

        public void CloseVideo()
        {
            this.ButtonClicked = true;
        }

        public void Show(AdLocation location, Action<AdLocation, bool> callback)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowAdvertisementPopup(location, callback));
        }

        private void Start()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator ShowAdvertisementPopup(AdLocation location, Action<AdLocation, bool> callback)
        {
            float time = adTime;
            ButtonClicked = false;
            bool adInterrupted = false;
            timeRemaining.text = adTime.ToString("00");
            while (time >= 0)
            {
                time -= Time.unscaledDeltaTime;
                progressBar.fillAmount = time / adTime;
                timeRemaining.text = time.ToString("00");
                if (ButtonClicked)
                {
                    adInterrupted = true;
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            timeRemaining.text = "OK!";
            // The popup stays up after the countdown until CloseVideo is called; after an
            // interruption the flag is already true, so this passes at once.
            yield return new WaitUntil(() => ButtonClicked);

            callback(location, !adInterrupted);
            gameObject.SetActive(false);
        }
    }
}
