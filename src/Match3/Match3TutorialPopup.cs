using System.Collections.Generic;
using FendaDex;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// Explains a board element the first time the player meets it (the stage of each type comes
    /// from Match3TutorialRemoteConfig). One page per tutorial type, shown by SetTutorialPopup;
    /// the board is paused while the popup is up. Close and the back key hide it.
    /// </summary>
    public class Match3TutorialPopup : PopupBase
    {
        /// <summary>
        /// Cast from 0..18 by DefaultMatch3TutorialFlow, so the order and count are fixed.
        /// </summary>
        public enum TutorialType
        {
            match3Basic,
            specialPiecesLine,
            specialPiecesCross,
            drink,
            popsicle,
            seaHorse,
            coconut,
            bubble,
            bubble2,
            twig,
            pearl,
            teleport,
            popsicleLine,
            rainbow,
            jam,
            jam2,
            jamline,
            box,
            rope
        }

        public const string TITLE_TERM_PREFIX = "tutorial_title_";
        public const string DESCRIPTION_TERM_PREFIX = "tutorial_description_";

        public Text titleText;
        public Text descriptionText;

        /// <summary>
        /// Pages by type order; the page of the shown type is the only one active.
        /// </summary>
        public List<GameObject> pages = new List<GameObject>();

        public TutorialType tutorialType { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            OnShow += PauseBoard;
            OnHide += UnpauseBoard;
        }

        public void SetTutorialPopup(TutorialType type)
        {
            tutorialType = type;
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i] != null)
                {
                    pages[i].SetActive(i == (int)type);
                }
            }

            if (titleText != null)
            {
                titleText.text = LocalizationManager.GetTermTranslation(TITLE_TERM_PREFIX + type);
            }

            if (descriptionText != null)
            {
                descriptionText.text = LocalizationManager.GetTermTranslation(DESCRIPTION_TERM_PREFIX + type);
            }
        }

        private void PauseBoard()
        {
            if (Match3Controller.instance != null)
            {
                Match3Controller.instance.Pause();
            }
        }

        private void UnpauseBoard()
        {
            if (Match3Controller.instance != null)
            {
                Match3Controller.instance.Unpause();
            }
        }
    }
}
