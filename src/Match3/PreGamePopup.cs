using System;
using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Level-start popup: shows the stage about to be played; Play raises OnPlay.
    /// </summary>
    public class PreGamePopup : PopupBase
    {
        public Text stageText;
        public Button playButton;

        public event Action OnPlay;

        protected override void Awake()
        {
            base.Awake();
            stageText.text = PlayerStatus.GetCurrentStageIndex().ToString();
            playButton.onClick.AddListener(Play);
        }

        public void Play()
        {
            if (OnPlay != null)
            {
                OnPlay();
            }
        }
    }
}
