using System;
using System.Collections.Generic;
using FendaDex;
using FendaDex.Persistence;
using Match3;
using UnityEngine;
using Valroren.HUD;
using Valroren.ScreenFlow;

namespace ModularBundle
{
    /// <summary>
    /// The time-limited bundle offers. The offers come from the remote config (BundleOffersRemoteConfig,
    /// "BundleOffersRemoteConfigNew", else the legacy key): CheckAvailableOffer picks the first active,
    /// valid offer whose trigger holds (ModularBundleTriggers). Showing it starts it: from then it
    /// runs for its duration (hours), saved in TPPlayerPrefs so that it survives a restart, and the
    /// tick listeners hear the time left once a second. It stops when the time is over (OnBundleStop
    /// with false) or when it is bought (OnBundleStop with true). Buying goes through the shop
    /// (TalriDor.Shop.BuyWithIAP), which grants the product's credits. While an offer runs, the
    /// scene's HUD shows the bundle button (HUD element "ModularBundleButton"), set up with it.
    /// </summary>
    public class ModularBundleManager : TPSingleton<ModularBundleManager>
    {
        private const string ACTIVE_OFFER_KEY = "ModularBundle/ActiveOffer";
        private const float TICK_SECONDS = 1f;
        public const string HUD_BUTTON_ELEMENT_ID = "ModularBundleButton";

        public event Action<bool> OnBundleStop;

        private event Action<TimeSpan> _onTick;

        /// <summary>
        /// The offer found by CheckAvailableOffer or resumed from the save; started once shown.
        /// </summary>
        private ActiveBundleOfferConfig _activeOffer;
        private float _secondsToTick = TICK_SECONDS;

        #region Offers

        /// <summary>
        /// An offer is running: started and not over.
        /// </summary>
        public bool HasExistentOffer()
        {
            return GetTimeSpanForCurrentOffer().Ticks > 0;
        }

        /// <summary>
        /// The first offer that may show now (active, valid, its trigger holding), not started yet;
        /// it becomes the current offer. The running offer when there is one; null when none fits.
        /// </summary>
        public ActiveBundleOfferConfig CheckAvailableOffer()
        {
            if (HasExistentOffer())
            {
                return _activeOffer;
            }

            BundleOffersRemoteConfig config = BundleOffersRemoteConfig.GetConfig() ?? BundleOffersRemoteConfigLegacy.GetConfig();
            if (config == null || config.bundleOffers == null)
            {
                return null;
            }

            foreach (BundleOffer offer in config.bundleOffers)
            {
                if (offer == null || !offer.active || offer.bundle == null || offer.bundle.bundleRewards == null ||
                    !offer.bundle.IsValidConfig() || offer.duration <= 0f)
                {
                    continue;
                }

                string trigger = offer.trigger;
                string triggerValue = offer.triggerValue;
                if (ModularBundleTriggers.ValidateTrigger(ref trigger, ref triggerValue))
                {
                    _activeOffer = new ActiveBundleOfferConfig { bundle = offer.bundle, duration = offer.duration };
                    return _activeOffer;
                }
            }
            return null;
        }

        /// <summary>
        /// The current offer (found or running), or null.
        /// </summary>
        public ActiveBundleOfferConfig GetActiveOffer()
        {
            return _activeOffer;
        }

        /// <summary>
        /// The current offer has been started, that is shown already.
        /// </summary>
        public bool AlreadyShowedActiveOffer()
        {
            return _activeOffer != null && _activeOffer.HasStarted();
        }

        /// <summary>
        /// Starts the current offer (looking for one if there is none) and saves it.
        /// </summary>
        public void StartAndSaveCurrentOffer()
        {
            if (_activeOffer == null)
            {
                CheckAvailableOffer();
            }
            if (_activeOffer == null)
            {
                FenleLix.LogError("ModularBundleManager: no bundle offer to start!");
                return;
            }
            if (!_activeOffer.HasStarted())
            {
                _activeOffer.StartOffer();
                TPPlayerPrefs.Instance.Set(ACTIVE_OFFER_KEY, _activeOffer);
                FenleLix.Log("ModularBundleManager: offer started: " + _activeOffer.bundle.bundleID);
                UpdateHUDButton();
            }
        }

        /// <summary>
        /// Starts the current offer and shows it in the bundle popup, which onShown receives.
        /// </summary>
        public void ShowAndStartActiveOffer(Action<ModularBundlePopup> onShown)
        {
            StartAndSaveCurrentOffer();
            if (_activeOffer == null)
            {
                return;
            }

            ModularBundlePopup popup = ScreenManager.instance.ShowPopup<ModularBundlePopup>(MapScreenFlowController.MODULAR_BUNDLE_POPUP_ID);
            if (popup == null)
            {
                FenleLix.LogError("ModularBundleManager: the bundle popup could not be shown!");
                return;
            }
            if (onShown != null)
            {
                onShown(popup);
            }
        }

        /// <summary>
        /// Time left of the running offer; zero when none runs.
        /// </summary>
        public TimeSpan GetTimeSpanForCurrentOffer()
        {
            return AlreadyShowedActiveOffer() ? _activeOffer.EndTime - DateTime.Now : TimeSpan.Zero;
        }

        /// <summary>
        /// Levels played in a row without winning the current one (the booster suggestion comes
        /// every fourth).
        /// </summary>
        public int GetTriggerNumberOfTries()
        {
            return PlayerStatus.GetNumberOfTimesOnActualLevel();
        }

        public void AddTickListener(Action<TimeSpan> listener)
        {
            _onTick -= listener;
            _onTick += listener;
        }

        public void RemoveTickListener(Action<TimeSpan> listener)
        {
            _onTick -= listener;
        }

        #endregion

        #region Purchase

        /// <summary>
        /// Buys the offered product through the shop; onFinished hears the product and whether it was
        /// bought. A purchase ends the offer.
        /// </summary>
        public void BuyCurrentOfferedProduct(Action<TPProduct, bool> onFinished)
        {
            TPProduct product = _activeOffer == null ? null : TalriDor.Shop.GetProduct(_activeOffer.bundle.productID);
            if (product == null)
            {
                FenleLix.LogError("ModularBundleManager: no product to buy for the current offer!");
                if (onFinished != null)
                {
                    onFinished(null, false);
                }
                return;
            }

            TalriDor.Shop.BuyWithIAP(product, (succeeded, failureReason) =>
            {
                FenleLix.Log(string.Format("ModularBundleManager: purchase of {0} {1}", product.Name, succeeded ? "succeeded" : "failed: " + failureReason));
                if (onFinished != null)
                {
                    onFinished(product, succeeded);
                }
                if (succeeded)
                {
                    // The bundle's lives come as the lives credit, which the lives manager does not
                    // read again: it takes them in (capped) and tells the HUD.
                    int lives = PlayerStatus.GetCurrentLives() - LivesManager.instance.CurrentLives;
                    if (lives != 0)
                    {
                        LivesManager.instance.IncreaseLives(lives, product.Name);
                    }
                    StopOffer(true);
                }
            });
        }

        #endregion

        #region Analytics

        public void LogBundleOfferedEvent()
        {
            if (_activeOffer == null)
            {
                return;
            }

            ModularBundleConfig bundle = _activeOffer.bundle;
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>();
            parameters.Add(new AnalyticsParameter("bundle_id", bundle.bundleID));
            parameters.Add(new AnalyticsParameter("product_id", bundle.productID));
            parameters.Add(new AnalyticsParameter("discount", bundle.discountAmount));
            parameters.Add(new AnalyticsParameter("duration_hours", _activeOffer.duration));
            SyriVik.Instance.SendEvent("bundle_offered", parameters);
        }

        #endregion

        #region Lifetime

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
            ResumeSavedOffer();
        }

        private void Update()
        {
            _secondsToTick -= Time.unscaledDeltaTime;
            if (_secondsToTick > 0f)
            {
                return;
            }
            _secondsToTick = TICK_SECONDS;

            UpdateHUDButton();
            if (!AlreadyShowedActiveOffer())
            {
                return;
            }

            TimeSpan timeLeft = GetTimeSpanForCurrentOffer();
            if (_onTick != null)
            {
                _onTick(timeLeft);
            }
            if (timeLeft.Ticks <= 0)
            {
                StopOffer(false);
            }
        }

        private void ResumeSavedOffer()
        {
            ActiveBundleOfferConfig saved;
            if (!TPPlayerPrefs.Instance.TryGet(ACTIVE_OFFER_KEY, out saved) || saved == null || saved.bundle == null ||
                string.IsNullOrEmpty(saved.startTimeString))
            {
                return;
            }

            try
            {
                saved.ResumeOffer();
            }
            catch (FormatException)
            {
                TPPlayerPrefs.Instance.DeleteValue(ACTIVE_OFFER_KEY);
                return;
            }

            if (saved.EndTime > DateTime.Now)
            {
                _activeOffer = saved;
            }
            else
            {
                TPPlayerPrefs.Instance.DeleteValue(ACTIVE_OFFER_KEY);
            }
        }

        /// <summary>
        /// The offer is over: bought (true) or out of time (false).
        /// </summary>
        private void StopOffer(bool transactionSucceeded)
        {
            _activeOffer = null;
            TPPlayerPrefs.Instance.DeleteValue(ACTIVE_OFFER_KEY);
            if (OnBundleStop != null)
            {
                OnBundleStop(transactionSucceeded);
            }
            UpdateHUDButton();
        }

        /// <summary>
        /// Shows the HUD's bundle button while an offer runs (setting it up when it appears) and
        /// hides it otherwise. Nothing to do in a scene without HUD.
        /// </summary>
        private void UpdateHUDButton()
        {
            HUDController hud = FindObjectOfType<HUDController>();
            if (hud == null)
            {
                return;
            }

            bool offerRunning = HasExistentOffer();
            HUDElement element = hud.GetInstantiatedElement(HUD_BUTTON_ELEMENT_ID);
            bool wasShown = element != null && element.gameObject.activeSelf;

            hud.SetElementUnlock(HUD_BUTTON_ELEMENT_ID, offerRunning);
            hud.ForceUpdateHUD(HUD_BUTTON_ELEMENT_ID);

            if (offerRunning && !wasShown && element != null && element.gameObject.activeSelf)
            {
                CityBuilding.ModularBundleButton button = element.GetComponent<CityBuilding.ModularBundleButton>();
                if (button != null)
                {
                    button.SetupBundle(_activeOffer.bundle);
                }
            }
        }

        #endregion
    }
}
