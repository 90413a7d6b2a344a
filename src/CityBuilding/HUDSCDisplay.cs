/*
 * Shows the player's SC balance in a UI text. Awake reads the stored value once and subscribes to
 * PlayerStatus.SCChanged, so each later change is re-read. OnDestroy unsubscribes. Every value
 * goes through the CurrentSC setter, which clamps and formats it for display.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using Valroren;
using Match3;

namespace CityBuilding
{
    public class HUDSCDisplay : MonoBehaviour
    {
        public Text scCountText;

        private int _currentSC;
        
        public int CurrentSC
        {
            get
            {
                return _currentSC;
            }
            private set
            {
                _currentSC = value;

                // Clamps the value to 0..999999 before formatting, so 1234567 shows as "999 999".
                // N0 groups thousands with the current culture's separator, and only commas are
                // swapped for spaces.
                if (_currentSC < 0) {
                    _currentSC = 0;
                }
                else if (_currentSC > 999999) { // max amount a player can hold
                    _currentSC = 999999;
                }

                scCountText.text = _currentSC.ToString("N0").Replace(',',' ');
            }
        }

        public void UpdatePlayerCurrencies()
        {
            CurrentSC = PlayerStatus.GetCurrentSC();
        }

        private void Awake()
        {
            UpdatePlayerCurrencies();
            PlayerStatus.SCChanged += UpdatePlayerCurrencies;
        }

        private void OnDestroy()
        {
            PlayerStatus.SCChanged -= UpdatePlayerCurrencies;
        }
    }
}
