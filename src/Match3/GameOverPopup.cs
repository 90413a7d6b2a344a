using System;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Shown after a lost level while lives are left: play retries the level, refuse leaves for
    /// the map, the back key raises OnBackKey. A booster picked before play (SelectBooster, from
    /// the booster suggestion) is active on the next try.
    /// </summary>
    public class GameOverPopup : PopupBase
    {
        public const string ADS_LOCATION_SCREEN = "GameOverScreen";

        public Button playButton;
        public Button refuseButton;
        public GameObject rewardVideoButton;

        public event Action OnPlay;
        public event Action OnRefuse;

        protected override void Awake()
        {
            base.Awake();
            if (playButton != null)
            {
                playButton.onClick.AddListener(Play);
            }

            if (refuseButton != null)
            {
                refuseButton.onClick.AddListener(Refuse);
            }
        }

        public void EnableRewardVideoOption(bool enable)
        {
            if (rewardVideoButton != null)
            {
                rewardVideoButton.SetActive(enable);
            }
        }

        public void SelectBooster(BoosterInfo.PreGameBoosters booster)
        {
            PlayerStatus.Instance.playerBoosters.TogglePreGameBooster(booster, true);
        }

        public void Play()
        {
            if (OnPlay != null)
            {
                OnPlay();
            }
        }

        public void Refuse()
        {
            if (OnRefuse != null)
            {
                OnRefuse();
            }

            HidePopUp();
        }
    }
}
