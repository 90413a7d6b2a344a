/*
 * Shows the lives popup: the current lives, a countdown to the next life, a refill paid with soft
 * currency, and a route to ask friends for lives. Awake subscribes UpdateLayout to
 * PlayerStatus.currentLivesChanged and starts a once-per-second coroutine that writes the
 * countdown into _timeBuilder. UpdateLayout stores the count in _currentLives, punches the number
 * and calls LoadLayout, which picks the layout group and texts and splices the countdown into the
 * description through UpdateTimer. AskForLives runs twice when a login is needed: first from the
 * button, then again as the login listener with a result. OnDestroy unsubscribes and releases the
 * touch and back-key locks.
 */
using DG.Tweening;
using Match3;
using Valroren;
using Valroren.ScreenFlow;
using Valroren.Social;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;

namespace CityBuilding
{
    public class RefillLivesPopUp : PopupBase
    {
        public float animationTime = 0.5f;
        [Header("Refill Lives")]
        public Text titleText;
        public Text descriptionText;

        public GameObject[] layoutGroups;
        public Text refillValueText;
        public Text livesValueText;
        public Vector3 scaleFactor;
        public int vibrato;
        public float elasticity;

        /// <summary>
        /// Set just before the popup hides on each ask-lives route, so code reacting to the hide
        /// can tell the player went that way; reset to false in Awake.
        /// </summary>
        public bool triedAskLives { get; private set; }

        /// <summary>
        /// Stays at -1 until Awake's first UpdateLayout, so it matches no real lives count before
        /// then.
        /// </summary>
        private int _currentLives = -1;       

        /// <summary>
        /// Built once in Awake with auto-kill off, so the same punch tween can be restarted on
        /// every later lives change.
        /// </summary>
        private Sequence _livesSequence;
        private Vector3 regularScale;
        private bool _initialized = false;
        /// <summary>
        /// Kept as a field so OnDestroy removes the very delegate that Awake added.
        /// </summary>
        private System.Action<int> _updateLivesAction;

        //Timer Stuff
        private string _timeString;
        /// <summary>
        /// Holds the "mm:ss" text written by CheckOnLivesTimer and read by UpdateTimer; it is
        /// cleared and rewritten each second.
        /// </summary>
        private StringBuilder _timeBuilder;

        //economy constants
        private const string SC_CREDITS_LIVES = "kBuyRefillLives";
        private const string SC_PLAYER = "playerSC";
        private const string PRODUCT_LIVES = "kProductLives";

        //Locale keys
        private const string LIVES_REFILLED_LOCALE_KEY = "lives_refilled";
        private const string LIVES_FULL_DESC_LOCALE_KEY = "lives_full_desc";
        private const string NO_LIVES_TITLE_LOCALE_KEY = "no_lives_title";
        private const string GET_MORE_LIVES_TITLE_LOCALE_KEY = "get_more_lives_title";
        private const string NEXT_LIFE_DESCRIPTION_LOCALE_KEY = "next_life_description";
        
        /// <summary>
        /// Full lives (equal to MAX_LIVES) shows layout 0 with the refilled texts. Any other count
        /// shows layout 1, the refill price from remote config and the countdown, and the title
        /// depends on whether any life is left: 0 lives gives the no-lives title, 3 gives the
        /// get-more title.
        /// </summary>
        public void LoadLayout()
        {
            if (_currentLives == PlayerStatus.MAX_LIVES)
            {
                titleText.text = I2.Loc.LocalizationManager.GetTermTranslation(LIVES_REFILLED_LOCALE_KEY);
                descriptionText.text= I2.Loc.LocalizationManager.GetTermTranslation(LIVES_FULL_DESC_LOCALE_KEY);

                ToggleLayout(0);

            }
            else
            {
                if (_currentLives > 0)
                {
                    titleText.text= I2.Loc.LocalizationManager.GetTermTranslation(GET_MORE_LIVES_TITLE_LOCALE_KEY);
                }
                else
                {
                    titleText.text = I2.Loc.LocalizationManager.GetTermTranslation(NO_LIVES_TITLE_LOCALE_KEY);
                }


                ToggleLayout(1);
                // Placeholder text; UpdateTimer below replaces it with the same term, this time
                // with the time filled in.
                descriptionText.text = I2.Loc.LocalizationManager.GetTermTranslation(NEXT_LIFE_DESCRIPTION_LOCALE_KEY);

                refillValueText.text = Valroren.RemoteConfig.ValrorenEconomyRemoteConfig.GetLivesRemoteConfig().refillPrice.ToString();

                UpdateTimer();
            }
        }
        public void AskForLivesButtonPressed()
        {
            AskForLives();
        }

        /// <summary>
        /// result is null when the button calls this; a non-null result means the method is running
        /// again as the login listener registered further down.
        /// </summary>
        public void AskForLives(FacebookLogInOutResult result = null)
        {      
            FacebookManager fbManager = FacebookManager.instance;
            if (result != null)
            {
                // Removing the listener first means the login result is handled only once; the
                // touch lock and back key set on the click are released here because this flow
                // ends in a hide.
                fbManager.RemoveLogInListener(AskForLives);
                TPTouchLocker.UnlockScreen();
                TPBackKeyManager.EnableHandleBackKey(true);
                // Queued for the hide, so the next popup opens only after this one has gone.
                OnHide += () =>
                {
                    if (result.success)
                    {
                        FacebookScreenFlow.instance.ShowFacebookAskLivesPopup();
                    }
                    else
                    {
                        FenleLix.LogError("RefillLivesPopup: could not connect to facebook because - " + result.message);
                        FacebookScreenFlow.instance.ShowFacebookNotConnectedPopup(() =>
                        {
                            LivesScreenFlow.instance.ShowLivesPopup(silent: false);
                        });
                    }
                };

                triedAskLives = true;
                HidePopUp();
            }
            else //when its clicked
            {
                // Blocks touches and the back key while the outcome is pending. The login branch
                // keeps them blocked until the result arrives, and OnDestroy releases them as
                // well.
                TPTouchLocker.LockScreen(AppManager.instance.waitingScreenPrefab);
                TPBackKeyManager.EnableHandleBackKey(false);
                if (TalriDor.Social.IsAvailable)
                {
                    triedAskLives = true;
                    HidePopUp();
                    FacebookScreenFlow.instance.ShowFacebookAskLivesPopup();
                }
                else if (!Utils.CheckInternetConnection())
                {
                    FenleLix.LogError("RefillLivesPopup: could not go to ask lives - NOT CONNECTED");
                    // When the not-connected popup closes, it reopens the lives popup and returns
                    // the player here.
                    OnHide += () =>
                    {
                        FacebookScreenFlow.instance.ShowFacebookNotConnectedPopup(() =>
                        {
                            LivesScreenFlow.instance.ShowLivesPopup(silent: false);
                        });
                    };
                    triedAskLives = true;
                    HidePopUp();
                }
                else if (!fbManager.IsLoggedIn())
                {
                    // The login result comes back into this same method with result set.
                    fbManager.AddLogInListener(AskForLives);
                    fbManager.Login();
                }
            }


        }
        
        /// <summary>
        /// Example: with 100 soft currency and a refill price of 80, 80 is deducted and 5 lives are
        /// added. With 50, a no-currency analytics event records current 50 and delta 80, and the
        /// shop opens.
        /// </summary>
        public void TryRefillLives()
        {
            int sc = PlayerStatus.GetCurrentSC();
            var livesConfig = global::Valroren.RemoteConfig.ValrorenEconomyRemoteConfig.GetLivesRemoteConfig();

            if (sc >= livesConfig.refillPrice)
            {
                TalriDor.Audio.PlaySound("sfx_lives_buy_refill");
                PlayerStatus.IncrementSC(-livesConfig.refillPrice, SC_CREDITS_LIVES);             
                // Adds a fixed 5 lives; the count is not capped at MAX_LIVES.
                LivesManager.instance.IncreaseLives(5, SC_CREDITS_LIVES);
            }
            else
            {
                List<AnalyticsParameter> failTransactionParams = new List<AnalyticsParameter>();

                failTransactionParams.Add(new AnalyticsParameter("fail_transaction_id", SyriVik.GenerateUniqueString()));
                failTransactionParams.Add(new AnalyticsParameter("fail_transaction_credit", SC_PLAYER));
                failTransactionParams.Add(new AnalyticsParameter("fail_credit_current", sc));
                failTransactionParams.Add(new AnalyticsParameter("fail_credit_delta", livesConfig.refillPrice));
                failTransactionParams.Add(new AnalyticsParameter("fail_transaction_source", PRODUCT_LIVES));

                TPSingleton<SyriVik>.Instance.SendEvent("tp_no_currency", failTransactionParams);

                // When the shop popup shows, the refill popup is requested again.
                ShopScreenFlow.instance.ShowShopPopup().OnShow += () =>
                {
                    LivesScreenFlow.instance.ShowRefillLivesPopup(silent: false);
                };
            }
        }

        /// <summary>
        /// Activates only the group at index and turns off the rest; an index outside the array
        /// turns all of them off.
        /// </summary>
        private void ToggleLayout(int index)
        {
            for (int i = 0; i < layoutGroups.Length; i++)
            {
                if (i == index)
                {
                    layoutGroups[i].SetActive(true);
                }
                else
                {
                    layoutGroups[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Does nothing once lives reach MAX_LIVES, which leaves the description set by LoadLayout.
        /// Otherwise the "{[time]}" token is replaced with whatever _timeBuilder holds. During
        /// Awake's first UpdateLayout the builder is still empty; the coroutine started right after
        /// fills it on its first pass.
        /// </summary>
        private void UpdateTimer()
        {
            if (_currentLives < PlayerStatus.MAX_LIVES)
            {
                _timeString = I2.Loc.LocalizationManager.GetTermTranslation(NEXT_LIFE_DESCRIPTION_LOCALE_KEY);
                _timeString = _timeString.Replace("{[time]}", _timeBuilder.ToString());
                descriptionText.text = _timeString;
            }
        }

        /// <summary>
        /// Called once from Awake and then on every currentLivesChanged; only the later calls play
        /// the punch animation.
        /// </summary>
        private void UpdateLayout(int newLives)
        {
            _currentLives = newLives;

            if (_initialized)
            {   // animation
                livesValueText.text = _currentLives.ToString();
                _livesSequence.Restart(true, -1f);
            }
            else
            {
                livesValueText.text = _currentLives.ToString();
                _initialized = true;
            }

            LoadLayout();
        }

        /// <summary>
        /// Runs for the popup's lifetime, once a second. Example: 125.7 seconds left gives minutes
        /// 2 and seconds 5, written as "02:05"; zero or negative time gives "00:00". At full lives
        /// the text is left as it is.
        /// </summary>
        private IEnumerator CheckOnLivesTimer()
        {
            WaitForSeconds _wait = new WaitForSeconds(1f);
            
            while(true)
            {
                if(LivesManager.instance.CurrentLives < PlayerStatus.MAX_LIVES)
                {
                    int minutes = 0;
                    int seconds = 0;
                    double secondsUntilMore = LivesManager.instance.LivesTimer();
                    if (secondsUntilMore > 0)
                    {
                        minutes = (int)(secondsUntilMore / 60);
                        seconds = (int)(secondsUntilMore % 60);
                    }

                    _timeBuilder.Length = 0;
                    _timeBuilder.AppendFormat("{0}:{1}", minutes.ToString("00"), seconds.ToString("00"));

                    UpdateTimer();
                }

                yield return _wait;
            }
        }

        #region Local Notifications By Popup
        /// <summary>
        /// Runs on destroy. While lives are below MAX_LIVES and the lock key is absent, the counter
        /// alternates: a missing key or 1 shows the notification popup and stores 0, and 0 stores
        /// 1, so the popup appears on every second close. LostAllLives is cleared in every case.
        /// </summary>
        private void CheckForNotification()
        {
            // Logic to try asking for notification.
            var notificationCounterKeyStr = "IOS_NOTIFICATION_COUNTER";
            if (PlayerStatus.GetCurrentLives() < PlayerStatus.MAX_LIVES && !PlayerPrefs.HasKey("LOCAL_NOTIFICATIONS_LOCK"))
            {
                if (!PlayerPrefs.HasKey(notificationCounterKeyStr) || PlayerPrefs.GetInt(notificationCounterKeyStr) == 1)
                {
                    LivesScreenFlow.instance.ShowIOSLocalNotificationPopUp();
                    PlayerPrefs.SetInt(notificationCounterKeyStr, 0);
                }
                else if (PlayerPrefs.GetInt(notificationCounterKeyStr) == 0)
                {
                    PlayerPrefs.SetInt(notificationCounterKeyStr, 1);
                }
            }
            TPSingleton<PlayerStatus>.Instance.LostAllLives = false;
        }
        #endregion

        private void Awake()
        {
            base.Awake();

            _timeBuilder = new StringBuilder();
            _updateLivesAction = UpdateLayout;

            PlayerStatus.currentLivesChanged += _updateLivesAction;
            _livesSequence = DOTween.Sequence().SetAutoKill(false);
            regularScale = livesValueText.rectTransform.localScale;
            var punchTween = livesValueText.rectTransform.DOPunchScale(scaleFactor, animationTime, vibrato, elasticity);
            _livesSequence.Append(punchTween);

            // Runs before the coroutine starts, so the first layout uses the still-empty time
            // text.
            UpdateLayout(LivesManager.instance.CurrentLives);
            triedAskLives = false;

            StartCoroutine(CheckOnLivesTimer());
        }


        /// <summary>
        /// Cancels a pending "IOSLocalNotificationPopUp" screen once this popup starts.
        /// </summary>
        private void Start()
        {
            base.Start();

            //HANDLING NOTIFCATION CANCEL
            ScreenManager.instance.UnscheduleScreen("IOSLocalNotificationPopUp");
        }

        private void OnDestroy()
        {
            CheckForNotification();
            PlayerStatus.currentLivesChanged -= _updateLivesAction;
            // Releases the lock and back key that AskForLives may have left on if the popup is
            // destroyed before a login result comes back.
            TPTouchLocker.UnlockScreen();
            TPBackKeyManager.EnableHandleBackKey(true);
        }
    
    }
}
