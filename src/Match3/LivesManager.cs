/*
 * Keeps the player's lives count and refills it from a persisted clock. Awake makes this the
 * singleton and keeps it across scene loads. It then reads the refill interval from remote config
 * and the stored lives, and CheckTimer turns elapsed clock time into whole lives. A coroutine
 * waits out one interval and calls CheckTimer again, so refills chain. IncreaseLives starts a
 * clock below the maximum and removes it at the maximum. Each change raises OnIncreaseLives and is
 * saved through PlayerStatus.
 */
using System;
using System.Collections;

using UnityEngine;

using FendaDex;

using Valroren.RemoteConfig;

namespace Match3 {

    public class LivesManager : MonoBehaviour {
        public static readonly string LIVES_CLOCK_KEY = "LifeRefillClock";

        public Action OnIncreaseLives;

        private static LivesManager _instance;
        private int _currentLives;
        private float _lifeRefillTime;


        private TPClockInfo _livesClock;
        private bool _stopTimer;
        private bool _isClocking;

        private const string LIVES_TIMER_SOURCE_KEY = "kLivesTimer";

        public static LivesManager instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("LivesManager");
                    _instance = go.AddComponent<LivesManager>();
                }
                return _instance;
            }
            // Refuses to replace an existing instance. The getter instead creates one on demand,
            // and its Awake runs Init at once.
            set
            {
                if (_instance != null)
                {
                    Debug.LogError("LivesManager: Should not create another instance");
                    return;
                }
                _instance = value;
            }
        }

        public int CurrentLives
        {
            get
            {
                return _currentLives;
            }
            private set
            {
                _currentLives = value;
            }
        }

        public float LifeRefillTime { get { return _lifeRefillTime; } }

        /// <summary>
        /// Returns the seconds until the next life: the interval minus the clock's elapsed time.
        /// With an 1800 s interval and 1700 s elapsed, it returns 100. It returns -1 with no clock
        /// and a negative number once overdue.
        /// </summary>
        public double LivesTimer()
        {
            if (_livesClock != null)
            {
                var elapseSec = _livesClock.ElapsedTime.TotalSeconds;
                var secondsLeft = _lifeRefillTime - elapseSec;

                return secondsLeft;
            }
            return -1d;
        }

        /// <summary>
        /// Negative totals clamp at zero and totals over the maximum clamp to it. remainingTime
        /// carries the seconds already run toward the next life into a newly started clock. A clock
        /// already running is left alone.
        /// </summary>
        public void IncreaseLives(int amount, string source, float remainingTime = 0f)
        {
            _currentLives += amount;

            if (_currentLives >= PlayerStatus.MAX_LIVES) {
                _currentLives = PlayerStatus.MAX_LIVES;
                StopTimer();
            } else { 
                if (_currentLives < 0)
                {
                    _currentLives = 0;
                }

                if (_livesClock == null)
                {
                    StartTimer(remainingTime);
                }
            }

            // Call events to trigger animations and refresh lives information
            if (OnIncreaseLives != null)
            {
                OnIncreaseLives();
            }

            PlayerStatus.SetCurrentLives(_currentLives, source);
        }

        public TPLocalNotification GetLivesNotification(int targetLives) {
            
            // For example, take a target of 5, a current count of 2, a timer of 100 s and an
            // interval of 1800 s. Three lives are needed: the first arrives in 100 s and the other
            // two add 3600 s, so the notification is set for 3700 s.
            int livesToRefill = targetLives - PlayerStatus.GetCurrentLives();
            if (livesToRefill <= 0)
                return null;

            // seconds to refill the next life
            double initialNotificationTriggerTime = instance.LivesTimer();
            livesToRefill--;

            if (livesToRefill > 0) {
                initialNotificationTriggerTime = initialNotificationTriggerTime + livesToRefill*instance.LifeRefillTime;
            } 

            TPLocalNotification notification = new TPLocalNotification((int)initialNotificationTriggerTime, "Valroren", I2.Loc.LocalizationManager.GetTermTranslation("local_notification_lives_refilled"), (long)initialNotificationTriggerTime, "livesRefilledNotification");
            return notification;
        }

        IEnumerator LifeTimeUp()
        {
            // Resumes when a full interval has elapsed, when StopTimer sets the stop flag, or when
            // the clock is dropped. _isClocking lets CheckTimer avoid starting a second waiting
            // coroutine.
            var wait = new WaitUntil(() => (_livesClock != null && _livesClock.ElapsedTime.TotalSeconds >= _lifeRefillTime) || _stopTimer || _livesClock == null);

            _isClocking = true;
            yield return wait;
            _isClocking = false;

            CheckTimer();
        }

        void StartTimer(float extraRemainingTime = 0f)
        {
            FenleLix.Assert(extraRemainingTime <= _lifeRefillTime, "LivesManager: extraRemainingTime > _lifeRefillTime");
            var now = DateTime.UtcNow;
            // Leftover time back-dates the clock, so with an 1800 s interval and 200 s leftover
            // the clock starts 200 s ago and ends 1600 s from now.
            _livesClock = (extraRemainingTime > 0f) ? TalriDor.Clocks.SetClock(LIVES_CLOCK_KEY, now.AddSeconds(-extraRemainingTime), now.AddSeconds(_lifeRefillTime - extraRemainingTime)) :
                                                  TalriDor.Clocks.SetClock(LIVES_CLOCK_KEY, _lifeRefillTime);
            _stopTimer = false;
            StartCoroutine(LifeTimeUp());
        }

        void StopTimer()
        {
            _stopTimer = true;
            if (_livesClock != null)
            {
                TalriDor.Clocks.RemoveClock(LIVES_CLOCK_KEY);
                _livesClock = null;
            }
            _isClocking = false;
        }

        void CheckTimer()
        {
            float elapsedTime = -1f;

            if (_livesClock == null)
            {
                _livesClock = TalriDor.Clocks.GetClock(LIVES_CLOCK_KEY);

                if (_livesClock == null)
                {
                    if (_currentLives < PlayerStatus.MAX_LIVES)
                    {
                        StartTimer();
                    }
                    return;
                }
            }

            var elapsedSpan = _livesClock.ElapsedTime;
            elapsedTime = (float)elapsedSpan.TotalSeconds;

            if (elapsedTime < 0f)
            {
                FenleLix.LogError("LivesManager: clock has a negative elapsed time!");
                elapsedTime = 0f;
            }

            // Counts whole lives in integer seconds. For example, 4000 s elapsed with an 1800 s
            // interval gives 2 lives and carries 400 s into the next clock. If no life is earned
            // yet, it keeps waiting and starts a waiting coroutine only if none is running.
            int livesToRefill = (int)elapsedTime / (int)_lifeRefillTime;

            if (livesToRefill <= 0)
            {
                if (!_isClocking)
                {
                    StartCoroutine(LifeTimeUp());
                }
                return;
            }

            elapsedTime = elapsedTime - (livesToRefill * _lifeRefillTime);
            float remainingTime = elapsedTime > 0f ? elapsedTime : 0f;

            // The old clock is removed first, so IncreaseLives starts a new one that carries the
            // leftover time.
            StopTimer();
            IncreaseLives(livesToRefill, LIVES_TIMER_SOURCE_KEY, remainingTime);
        }

        private void Init()
        {
            _stopTimer = false;
            _livesClock = TalriDor.Clocks.GetClock(LIVES_CLOCK_KEY);
            
            var coreRemoteConfig = ValrorenEconomyRemoteConfig.GetLivesRemoteConfig();
            // The remote value is in minutes and is kept here in seconds.
            _lifeRefillTime = coreRemoteConfig.lifeRefillTime * 60f;
            
            _currentLives = PlayerStatus.GetCurrentLives();
            PlayerStatus.ConsumeLifeByGameLose();
            CheckTimer();
        }


        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
    }
}
