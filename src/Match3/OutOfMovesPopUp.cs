using System;
using FendaDex;
using UnityEngine.UI;
using Valroren.RemoteConfig;

namespace Match3
{
    /// <summary>
    /// Offers the end-game booster (extra moves) for soft currency when the level runs out of
    /// moves. Accept pays the price of the current slot (outOfMovesProgression) and sets accepted;
    /// decline, close and the back key decline. Either way the popup then hides.
    /// </summary>
    public class OutOfMovesPopUp : PopupBase
    {
        public Button acceptButton;
        public Button declineButton;
        public Text priceText;

        public bool accepted { get; private set; }

        public int outOfMovesProgression { get; private set; }

        public int price { get; private set; }

        public event Action OnAcceptEventHandler;
        public event Action OnDeclineEventHandler;

        private bool _answered;

        protected override void Awake()
        {
            base.Awake();
            outOfMovesProgression = BoosterController.Instance.CurrentEndGameBoosterSlot;
            price = GetPrice(outOfMovesProgression);
            if (priceText != null)
            {
                priceText.text = price.ToString();
            }

            if (acceptButton != null)
            {
                acceptButton.onClick.AddListener(Accept);
            }

            if (declineButton != null)
            {
                declineButton.onClick.AddListener(Decline);
            }

            if (closeButton != null)
            {
                closeButton.onClick.AddListener(Decline);
            }

            OnBackKey += Decline;
        }

        /// <summary>
        /// Pays with soft currency. Without enough of it nothing is bought and the popup stays
        /// open, so the player can still decline.
        /// </summary>
        public void Accept()
        {
            if (_answered)
            {
                return;
            }

            if (PlayerStatus.GetCurrentSC() < price)
            {
                FenleLix.Log("OutOfMovesPopUp: not enough soft currency for the end-game booster");
                return;
            }

            _answered = true;
            PlayerStatus.DecrementSC(price, "kEndGameBooster");
            accepted = true;
            if (OnAcceptEventHandler != null)
            {
                OnAcceptEventHandler();
            }

            HidePopUp();
        }

        public void Decline()
        {
            if (_answered)
            {
                return;
            }

            _answered = true;
            if (OnDeclineEventHandler != null)
            {
                OnDeclineEventHandler();
            }

            HidePopUp();
        }

        private static int GetPrice(int slot)
        {
            BoosterRemoteConfig config = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
            if (config == null)
            {
                return 0;
            }

            switch (slot)
            {
                case 0:
                    return config.endGameBooster0Price;
                case 1:
                    return config.endGameBooster1Price;
                case 2:
                    return config.endGameBooster2Price;
                case 3:
                    return config.endGameBooster3Price;
                case 4:
                    return config.endGameBooster4Price;
                default:
                    return config.endGameBooster5Price;
            }
        }
    }
}
