namespace Match3.Event
{
    /// <summary>
    /// Dispatched through TPEventManager when a level shows a tutorial popup.
    /// </summary>
    public class Match3ShowTutorialPopupEvent
    {
        public readonly Match3TutorialPopup.TutorialType tutorialType;

        public Match3ShowTutorialPopupEvent(Match3TutorialPopup.TutorialType tutorialType)
        {
            this.tutorialType = tutorialType;
        }
    }
}
