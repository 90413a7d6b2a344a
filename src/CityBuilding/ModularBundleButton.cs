/*
 * Runs the map button for the active modular bundle offer. SetupBundle takes the button icon from
 * the theme list in Resources by bundle ID and shows the time left. On the first setup with an
 * active offer, it also starts a looping wiggle animation. Ticks from ModularBundleManager feed
 * UpdateTimer, which formats the time left or, at zero, refreshes the HUD and stops the animation.
 * OnBundleStop does the same and also drops the tick listener. Clicking the button opens the
 * bundle through the map screen flow.
 */
using ModularBundle;
using Valroren;
using Valroren.CityBuilding.ScreenFlow;
using Valroren.HUD;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using Valroren.Analytics;
using System;

namespace CityBuilding {
    public class ModularBundleButton : MonoBehaviour {
        public Text bundleTimer;
        public Image bundleImage;
        
        public Vector3 punchScale;
        public float duration;
        public int vibrato;
        public float elasticity;
        public float animationInterval;
        
        private ModularBundleConfig _modularBundleConfig;
        private Sequence _animationSequence;

        /// <summary>
        /// Keeps SetupBundle from restarting the animation for an offer already shown. It is
        /// cleared when the bundle stops.
        /// </summary>
        private bool hasBundleStarted = false;

        public void SetupBundle(ModularBundleConfig modularBundleConfig) {
            BundleThemesList bundleThemeList = Resources.Load<BundleThemesList>(Utils.MergePath("Bundles", "bundleThemesList"));
            if(bundleThemeList == null) {
                FenleLix.LogError("ModularBundlePopup: bundle theme list is null!");
            }

            BundleThemeConfig bundleThemeConfig;
            if(bundleThemeList.themes.TryGetValue(modularBundleConfig.bundleID, out bundleThemeConfig)) {
                bundleImage.sprite = bundleThemeConfig.buttonIcon;
            }
            else if (bundleThemeConfig == null) {
                FenleLix.LogError("ModularBundlePopup: bundle theme is null!");
            }
            
            UpdateTimer(ModularBundleManager.instance.GetTimeSpanForCurrentOffer());

            if(ModularBundleManager.instance.GetActiveOffer() != null && hasBundleStarted == false) {
                hasBundleStarted = true;
                Animate();
                ModularBundleManager.instance.AddTickListener(UpdateTimer);
            }
        }

        private void HideButton() {
            HUDController.instance.ForceUpdateHUD();
            StopAnimation();
        }

        private void UpdateTimer(TimeSpan span) {
            // A zero or negative span means the offer has run out.
            if (span.Ticks > 0) {
                bundleTimer.text = TimerFormater.FormatTimer(span, "dynamicDelimiter");
            }
            else {
                HideButton();
            }
        }

        void Animate() {
            if(_animationSequence != null) {
                _animationSequence.Play();
                return;
            }

            // The sequence is built once and kept. Turning off auto-kill and recycling keeps it
            // valid after a pause, so StopAnimation can rewind it and Animate can replay it.
            // SetUpdate(true) runs it on unscaled time, so it keeps moving while Time.timeScale is
            // zero.
            _animationSequence = DOTween.Sequence();
            _animationSequence.SetUpdate(true);

            _animationSequence.SetAutoKill(false);
            _animationSequence.SetRecyclable(false);

            // Each loop waits duration + animationInterval, then wobbles the rotation by
            // punchScale for duration seconds. With duration 0.5 and interval 2, a wobble starts
            // every 3 seconds.
            _animationSequence.SetLoops(-1);

            _animationSequence.AppendInterval(duration + animationInterval);
            _animationSequence.Append(transform.DOPunchRotation(punchScale, duration, vibrato, elasticity));
           
            _animationSequence.OnComplete(() => {
                if(ModularBundleManager.instance.GetActiveOffer() == null) {
                    StopAnimation();
                }
            });
            _animationSequence.Play();
        }

        void StopAnimation() {

            if(_animationSequence != null) {
                _animationSequence.Pause();
                // Rewinding returns the button to its starting rotation while the sequence stays
                // alive for reuse.
                _animationSequence.Rewind(true);
            }
        }

        void StopTimerUpdate(bool transactionSucceeded) {
            hasBundleStarted = false;
            HideButton();
            ModularBundleManager.instance.RemoveTickListener(UpdateTimer);
        }

        private void Awake() {
            ModularBundleManager.instance.AddTickListener(UpdateTimer);
            ModularBundleManager.instance.OnBundleStop += StopTimerUpdate;
        }


        private void Start() {
            Button bundleButton = GetComponent<Button>();
            bundleButton.onClick.AddListener(() => {
                Match3.MapScreenFlowController.instance.ShowModularBundle(true);
            });
        }

        private void OnDestroy() {
            StopAnimation();
            ModularBundleManager.instance.OnBundleStop -= StopTimerUpdate;
            ModularBundleManager.instance.RemoveTickListener(UpdateTimer);
        }
    }
}
