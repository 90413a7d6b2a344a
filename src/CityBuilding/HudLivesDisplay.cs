/*
 * Drives the lives HUD. Awake writes the starting count and hooks LivesManager.OnIncreaseLives to
 * a punch-scale effect with a sound, which also rewrites the count. A coroutine, started on each
 * enable, refreshes the countdown text once per second. Below the maximum it shows the minutes and
 * seconds from LivesManager.LivesTimer(). At the maximum it shows the localized lives-full title
 * in upper case.
 */
using Match3;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using DG.Tweening;

using FendaDex;

namespace CityBuilding
{
    public class HUDLivesDisplay : MonoBehaviour
    {
        private const string LIVES_FULL_TITLE_LOCALE_KEY = "lives_full_title";

        public Text livesCountText;
        public Text livesTimerText;

        public Action OnUpdateTimer;

        private StringBuilder _timeBuilder;

        public const float SCALE_FACTOR_FX = 0.5f;

        private void InitLivesHUD()
        {
            _timeBuilder = new StringBuilder();
            // Placeholder content only; the coroutine clears the builder before each use.
            _timeBuilder.Append("mm:ss");
            livesCountText.text = LivesManager.instance.CurrentLives.ToString();
        }

        // Started on every enable: hiding the HUD (popups do) stops the coroutine.
        private void OnEnable()
        {
            StartCoroutine(UpdateHUDTimer());
        }

        private WaitForSeconds _wait;

        /// <summary>
        /// Loops until the object is disabled or destroyed. OnUpdateTimer fires after each
        /// countdown refresh and never while lives are full.
        /// </summary>
        IEnumerator UpdateHUDTimer()
        {
            _wait = new WaitForSeconds(1f);
            while (true)
            {
                if (LivesManager.instance.CurrentLives < PlayerStatus.MAX_LIVES)
                {
                    int minutes = 0, seconds = 0;

                    double timer = LivesManager.instance.LivesTimer();

                    // LivesTimer returns -1 with no clock and goes negative once time is up, so
                    // both cases show 00:00. For example, 125.7 is cast to 125, which gives 2
                    // minutes and 5 seconds, shown as "02:05".
                    if (timer > 0f)
                    {
                        minutes = (int)timer / 60;
                        seconds = (int)timer % 60;
                    }

                    _timeBuilder.Length = 0;
                    _timeBuilder.AppendFormat("{0}:{1}", minutes.ToString("00"), seconds.ToString("00"));
                    livesTimerText.text = _timeBuilder.ToString();

                    if (OnUpdateTimer != null)
                    {
                        OnUpdateTimer();
                    }
                }
                else
                {
                    livesTimerText.text = LocalizationManager.GetTermTranslation(LIVES_FULL_TITLE_LOCALE_KEY).ToUpper();
                }

                yield return _wait;
            }
        }

        private void IncreaseLivesFX()
        {
            Sequence sequence = DOTween.Sequence();
            // Punches the count text by half its scale over one second and plays the refill sound
            // when the sequence starts.
            Vector3 punchScale = SCALE_FACTOR_FX * Vector3.one;
            Tween tween1 = livesCountText.rectTransform.DOPunchScale(punchScale, 1f);
            sequence.Append(tween1);
            sequence.OnPlay(() => {
                TalriDor.Audio.PlaySound("sfx_lives_refill", true);
            });
            sequence.Play();

            livesCountText.text = LivesManager.instance.CurrentLives.ToString();
        }

        private void Awake()
        {
            InitLivesHUD();
            LivesManager.instance.OnIncreaseLives += IncreaseLivesFX;
        }

        private void OnDestroy()
        {
            LivesManager.instance.OnIncreaseLives -= IncreaseLivesFX;
        }
    }
}
