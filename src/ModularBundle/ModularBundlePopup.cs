/*
 * Shows the currently active modular bundle offer as a themed popup and handles its purchase.
 * Awake makes sure an offer exists, loads the theme and item lists if they are not assigned, reads
 * the active bundle and picks its theme. Start fills prices, texts and reward slots in Init,
 * applies the theme in LoadLayout, and subscribes to the manager's stop event and timer ticks,
 * which OnDestroy removes. BuyBundle asks the manager to buy once, and OnTransactionFinished
 * reports, hides and hands feedback to the map screen flow.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using FendaDex;
using System;
using System.Collections.Generic;
using Valroren.CityBuilding.ScreenFlow;

namespace ModularBundle
{
    public class ModularBundlePopup : ModularBundlePopupBase
    {
        #region FIELDS

        /// <summary>
        /// Name of the parameter in the localized discount text that receives the bundle's
        /// discountAmount in Init.
        /// </summary>
        public const string DISCOUNT_LOC_PARAM_KEY = "discount";

        // config

        [Header("Modular Bundle")]
        public BundleThemeConfig bundleTheme;
        // reference to a list of BundleThemeConfig 
        public BundleThemesList bundleThemesListConfig;
        // reference to a list of BundleItemConfig 
        public BundleItemList bundleItemListConfig;
        /// <summary>
        /// Added to the left padding of the soft-currency item's parent layout when the bundle has
        /// no bonus rewards.
        /// </summary>
        public int leftPaddingSoftCurrency;

        /// <summary>
        /// Set on the first BuyBundle call; nothing in this class clears it, so later calls send no
        /// further purchase request.
        /// </summary>
        public bool triedToBuy;

        // header layout

        [Header("Header Elements")]
        public Text headerTitleText;
        public Localize headerTitleLocalize;
        public Image headerHolder;
        public Image closeButtonIcon;

        // main content layout

        [Header("Main Content Elements")]
        public Text offerDescriptionText;
        public Localize offerDescriptionLocalize;
        public Image background;
        public Image mainHolder;
        public Image mainHolderHighlight;
        public Image discountTag;
        public Text discountText;
        public LocalizationParamsManager discountTextLocParams;
        public Image bundleCharacter;
        public BundleItemUI softCurrencyItem;
        public GameObject bonusItemsList;
        public BundleItemUI[] bonusItems;
        public GameObject plusIcon;

        // footer layout

        [Header("Footer Elements")]
        public Text originalPriceText;
        public Text newPriceText;
        public Image footerOrnament;
        public Image footerHolder;
        public Image timerHolder;
        public Text timerTitleText;
        public Text timerValue;

        // private fields

        private ModularBundleConfig _modularBundleConfig;

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Replaces the shown bundle and re-selects its theme only. Texts, rewards and theme
        /// styling are applied by Init and LoadLayout from Start, so the forced bundle is fully
        /// shown only if this runs before Start. A null argument is ignored.
        /// </summary>
        public void DebugForceBundle(ModularBundleConfig debugBundle)
        {
            if (debugBundle != null)
            {
                _modularBundleConfig = debugBundle;
                SetBundleTheme();
            }
        }

        public void BuyBundle()
        {
            if (!triedToBuy)
            {
                triedToBuy = true;
                ModularBundleManager.instance.BuyCurrentOfferedProduct(OnTransactionFinished);
            }
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Picks the theme keyed by the bundle ID, falling back to the defaultBundle entry when the
        /// config is missing, its ID is empty or no theme has that ID; the themes dictionary must
        /// contain defaultBundle. For example, bundleID "b1" with no such theme selects
        /// defaultBundle.
        /// </summary>
        private void SetBundleTheme()
        {
            bool isBundleConfigValid = _modularBundleConfig != null && !string.IsNullOrEmpty(_modularBundleConfig.bundleID);
            if (!isBundleConfigValid)
            {
                FenleLix.LogError("ModularBundlePopup: bundle id is null or empty!");
            }
            Dictionary<string, BundleThemeConfig> themes = bundleThemesListConfig.themes;

            bundleTheme = isBundleConfigValid && themes.ContainsKey(_modularBundleConfig.bundleID)
                ? themes[_modularBundleConfig.bundleID]
                : themes["defaultBundle"];
        }
        private void LoadLayout()
        {
            // A missing theme leaves every element with its prefab sprites and colors.
            bool isValidTheme = bundleTheme != null;
            if (!isValidTheme)
            {
                FenleLix.LogError("ModularBundlePopup: bundle theme is null! Loading default values...");
            }

            // config theme elements
            if (isValidTheme)
            {
                // header colors and sprites
                headerTitleText.color = bundleTheme.titleColor;
                // Each sprite is replaced only when the theme supplies one, otherwise the prefab's
                // sprite stays; colors are always overwritten.
                headerHolder.sprite = bundleTheme.headerSprite != null ? bundleTheme.headerSprite : headerHolder.sprite;
                closeButtonIcon.sprite = bundleTheme.closeButtonSprite != null ? bundleTheme.closeButtonSprite : closeButtonIcon.sprite;

                // main content colors and sprites
                offerDescriptionText.color = bundleTheme.descriptionColor;
                background.sprite = bundleTheme.backgroundSprite != null ? bundleTheme.backgroundSprite : background.sprite;
                mainHolder.sprite = bundleTheme.mainHolderSprite != null ? bundleTheme.mainHolderSprite : mainHolder.sprite;
                mainHolderHighlight.sprite = bundleTheme.mainHolderHighlight != null ? bundleTheme.mainHolderHighlight : mainHolderHighlight.sprite;
                discountTag.sprite = bundleTheme.discountTagSprite != null ? bundleTheme.discountTagSprite : discountTag.sprite;
                discountText.color = bundleTheme.discountTagColor;
                bundleCharacter.sprite = bundleTheme.character != null ? bundleTheme.character : bundleCharacter.sprite;
                // Moved to the last sibling so the character renders over the other children of
                // its parent.
                bundleCharacter.transform.SetAsLastSibling();

                // footer colors and sprites
                footerOrnament.sprite = bundleTheme.footerOrnamentSprite != null ? bundleTheme.footerOrnamentSprite : footerOrnament.sprite;
                footerHolder.sprite = bundleTheme.footerSprite != null ? bundleTheme.footerSprite : footerHolder.sprite;
                timerHolder.sprite = bundleTheme.timerHolderSprite != null ? bundleTheme.timerHolderSprite : timerHolder.sprite;
                timerTitleText.color = bundleTheme.timerTitleColor;
                timerValue.color = bundleTheme.remainingTimeColor;
                if (bundleTheme.SetNativeSize)
                {
                    footerOrnament.SetNativeSize();
                }
            }
        }

        private void Init()
        {
            // init text values

            TPProduct rawProduct = TalriDor.Shop.GetProduct(_modularBundleConfig.productIDRaw);
            // The original price comes from productIDRaw and the offered price from productID,
            // both as localized price strings from TalriDor.IAP.
            TPProduct offeredProduct = TalriDor.Shop.GetProduct(_modularBundleConfig.productID);
            originalPriceText.text = TalriDor.IAP.GetProductLocalizedPrice(rawProduct);
            newPriceText.text = TalriDor.IAP.GetProductLocalizedPrice(offeredProduct);
            discountTextLocParams.SetParameterValue(DISCOUNT_LOC_PARAM_KEY, _modularBundleConfig.discountAmount.ToString(), true);
            headerTitleLocalize.SetTerm(_modularBundleConfig.titleLocaleKey);
            offerDescriptionLocalize.SetTerm(_modularBundleConfig.offerDescriptionLocaleKey);

            // try to display rewards
            int realRewardsCounter = 0;
            // Each reward key must exist in ModularBundleConstants.rewardTypes and in the item
            // list's bundleItens, or the dictionary lookup throws. Soft-currency rewards go to the
            // single soft-currency slot, so a second one overwrites the first; other rewards fill
            // bonusItems in enumeration order.
            foreach (KeyValuePair<string, int> bundleReward in _modularBundleConfig.bundleRewards)
            {
                string rewardType = bundleReward.Key;
                int rewardAmount = bundleReward.Value;

                // if it's a soft currency, display on specific slot
                if (ModularBundleConstants.rewardTypes[rewardType] == ModularBundleConstants.TYPE.SC)
                {
                    softCurrencyItem.gameObject.SetActive(true);
                    softCurrencyItem.SetLayout(bundleItemListConfig.bundleItens[rewardType].icon, bundleReward.Value.ToString());
                }
                else 
                {
                    // if we don't have bonus items empty, display the reward icon and text
                    if (realRewardsCounter < 3)
                    {
                        // At most three bonus slots are filled; a fourth reward is logged and not
                        // shown but is still counted. Example: a soft-currency reward of 500 plus
                        // two boosters activates the soft slot and bonusItems[0] and [1], leaving
                        // the counter at 2.
                        bonusItems[realRewardsCounter].gameObject.SetActive(true);
                        bonusItems[realRewardsCounter].SetLayout(bundleItemListConfig.bundleItens[rewardType].icon, bundleReward.Value.ToString());
                    }
                    else
                    {
                        FenleLix.LogError("ModularBundlePopup: number of bonus items exceeded maximum (" + realRewardsCounter + " >= " + 3 + ")");
                    }
                    // Incremented even past the cap, so hasBonusRewards below is true whenever any
                    // non-soft-currency reward exists.
                    realRewardsCounter++;
                }
            }

            // fix layout elements alignment

            bool hasSoftCurrency = softCurrencyItem.gameObject.activeSelf;
            // The soft-currency check above reads activeSelf, so the slot must start inactive in
            // the prefab for a bundle without soft currency to be detected.
            bool hasBonusRewards = realRewardsCounter > 0;

            bonusItemsList.SetActive(hasBonusRewards);
            plusIcon.SetActive(hasSoftCurrency && hasBonusRewards);

            // if no soft currency, align all bonus rewards to bonus list's center
            if (!hasSoftCurrency)
            {
                // When neither soft currency nor bonus rewards exist, only this branch runs,
                // against the hidden bonus list.
                HorizontalOrVerticalLayoutGroup bonusItemsTransformLayout = bonusItemsList.GetComponent<HorizontalOrVerticalLayoutGroup>();

                if (bonusItemsTransformLayout == null)
                {
                    FenleLix.LogError("ModularBundlePopup: no vertical or horizontal layout group!");
                }
                if (bonusItemsTransformLayout)
                {
                    bonusItemsTransformLayout.childAlignment = TextAnchor.MiddleCenter;
                }
            }
            // if no bonus rewards, align sc to sc list's center
            else if (!hasBonusRewards)
            {
                // Only a HorizontalLayoutGroup on the soft-currency item's parent is adjusted, and
                // the padding is added to its current value: with leftPaddingSoftCurrency 40 and a
                // left padding of 10, the result is 50.
                HorizontalOrVerticalLayoutGroup rewardsListTransformLayout = softCurrencyItem.transform.parent.GetComponent<HorizontalLayoutGroup>();
                if (rewardsListTransformLayout)
                {
                    rewardsListTransformLayout.padding.left += leftPaddingSoftCurrency;
                }
            }
        }

        /// <summary>
        /// Non-positive spans leave the last shown text in place, so the timer keeps its final
        /// value once the offer time runs out.
        /// </summary>
        private void UpdateTimer(TimeSpan span)
        {
            if (span.Ticks > 0)
            {
                timerValue.text = TimerFormater.FormatTimer(span);
            }
        }

        /// <summary>
        /// Purchase result feedback is shown by the map screen flow, whether or not the purchase
        /// succeeded. This popup closes first: after a failure the feedback reopens the bundle.
        /// </summary>
        private void OnTransactionFinished(TPProduct senderProduct, bool succeeded)
        {
            // ReportBought runs only on success; a failed purchase is not reported here.
            if (succeeded)
            {
                ReportBought();
            }
            HidePopUp();
            Match3.MapScreenFlowController.instance.ShowModularBundleFeedback(succeeded, _modularBundleConfig);
        }

        /// <summary>
        /// Handler for the manager's OnBundleStop event. When the argument is false it reports a
        /// cancellation and hides the popup; when it is true it does nothing.
        /// </summary>
        private void CloseBundlePopup(bool transactionSucceeded)
        {
            if (!transactionSucceeded)
            {
                ReportCancelled();
                HidePopUp();
            }
        }

        #endregion

        #region MONOBEHAVIOR

        private void Awake()
        {
            base.Awake();

            // if we don't have a bundle start, generate one
            if (!ModularBundleManager.instance.AlreadyShowedActiveOffer())
            {
                // Started before GetActiveOffer below, so a newly started offer is the one read.
                ModularBundleManager.instance.StartAndSaveCurrentOffer();
            }

            if (bundleThemesListConfig == null)
            {
                // Resources.Load returns null when no asset exists at Bundles/bundleThemesList,
                // which is logged; an inspector assignment skips this load.
                bundleThemesListConfig = Resources.Load<BundleThemesList>(Utils.MergePath("Bundles", "bundleThemesList"));
                if (bundleThemesListConfig == null)
                {
                    FenleLix.LogError("ModularBundlePopup: bundle theme list is null!");
                }
            }

            if (bundleItemListConfig == null)
            {
                bundleItemListConfig = Resources.Load<BundleItemList>(Utils.MergePath("Bundles", "bundleItemsList"));
                if (bundleItemListConfig == null)
                {
                    FenleLix.LogError("ModularBundlePopup: bundle item list is null!");
                }
            }

            ActiveBundleOfferConfig activeOffer = ModularBundleManager.instance.GetActiveOffer();
            // No active offer leaves the config null, which SetBundleTheme logs before choosing
            // the default theme.
            _modularBundleConfig = activeOffer == null ? null : activeOffer.bundle;

            // currently showing offer
            SetBundleTheme();

            if (bonusItems == null)
            {
                FenleLix.LogError("ModularBundlePopup: bonus items are null!");
            }
            if (bonusItems.Length <= 0)
            {
                FenleLix.LogError("ModularBundlePopup: bonus items count is zero!");
            }

        }

        private void Start()
        {
            base.Start();
            Init();
            LoadLayout();

            // Subscriptions to the singleton manager are removed in OnDestroy so it does not call
            // into a destroyed popup.
            ModularBundleManager.instance.OnBundleStop += CloseBundlePopup;
            // The timer is filled once now so it is not blank until the first tick.
            UpdateTimer(ModularBundleManager.instance.GetTimeSpanForCurrentOffer());
            ModularBundleManager.instance.AddTickListener(UpdateTimer);
            ModularBundleManager.instance.LogBundleOfferedEvent();
        }

        void OnDestroy()
        {
            ModularBundleManager.instance.OnBundleStop -= CloseBundlePopup;
            ModularBundleManager.instance.RemoveTickListener(UpdateTimer);
        }
        #endregion
    }
}
