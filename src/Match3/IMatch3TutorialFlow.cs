namespace Match3
{
    /// <summary>
    /// How a level's tutorials are prepared (InitTutorial) and shown on start (CheckForTutorial); one strategy per game context.
    /// </summary>
    public interface IMatch3TutorialFlow
    {
        void InitTutorial();

        void CheckForTutorial();
    }
}
