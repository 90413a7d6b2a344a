/*
 * Awake wires only the accept button. The caller then calls SetUpPopup, which stores the booster
 * and looks up its price in the booster remote config. Accept checks the player's balance against
 * that stored price.
 */
using System;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;
using Valroren.RemoteConfig;

namespace Match3.Shop
{
    /// <summary>
    /// Offers a pack of an in-game booster the player has run out of, for soft currency. Accept
    /// pays the booster's price and raises OnAcceptEventHandler (the flow grants the pack); without
    /// enough currency the popup stays open. Close and the back key just hide it.
    /// </summary>
    public class NotEnoughBoosterPopUp : PopupBase
    {
        public Button acceptButton;
        public Image boosterIcon;
        public Text priceText;

        public BoosterInfo.InGameBoosters booster { get; private set; }

        public int price { get; private set; }

        public event Action OnAcceptEventHandler;

        private bool _bought;

        protected override void Awake()
        {
            base.Awake();
            if (acceptButton != null)
            {
                acceptButton.onClick.AddListener(Accept);
            }
        }

        /// <summary>
        /// Call this before Accept. Until then price stays 0 and booster keeps its default value,
        /// so Accept would charge nothing.
        /// </summary>
        public void SetUpPopup(BoosterInfo.InGameBoosters inGameBooster, Sprite iconSprite = null)
        {
            booster = inGameBooster;
            price = GetPrice(inGameBooster);
            if (priceText != null)
            {
                priceText.text = price.ToString();
            }

            // A null sprite keeps whatever icon the prefab already shows.
            if (boosterIcon != null && iconSprite != null)
            {
                boosterIcon.sprite = iconSprite;
            }
        }

        public void Accept()
        {
            if (_bought)
            {
                return;
            }

            // Nothing is marked bought on this path, so the player can press accept again once
            // they have enough currency.
            if (PlayerStatus.GetCurrentSC() < price)
            {
                FenleLix.Log("NotEnoughBoosterPopUp: not enough soft currency for " + booster);
                return;
            }

            // This is set before paying and before raising the event, so a second click or a
            // handler that calls Accept again cannot charge twice.
            _bought = true;
            PlayerStatus.DecrementSC(price, "kInGameBooster");
            if (OnAcceptEventHandler != null)
            {
                OnAcceptEventHandler();
            }

            HidePopUp();
        }

        private static int GetPrice(BoosterInfo.InGameBoosters inGameBooster)
        {
            BoosterRemoteConfig config = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
            // Without a remote config every booster costs 0, so the balance check passes for any
            // non-negative balance.
            if (config == null)
            {
                return 0;
            }

            switch (inGameBooster)
            {
                case BoosterInfo.InGameBoosters.POPSICLE:
                    return config.ingamePopsiclePrice;
                case BoosterInfo.InGameBoosters.POPSICLE_LINE:
                    return config.ingamePopsicleLinePrice;
                case BoosterInfo.InGameBoosters.RAINBOW:
                    return config.ingameRainbowPrice;
                // Any other booster also costs 0.
                default:
                    return 0;
            }
        }
    }
}
