namespace Match3
{
    /// <summary>
    /// What follows a level that ended because the board could not be reshuffled; one strategy per game context.
    /// </summary>
    public interface IMatch3ShuffleFlow
    {
        void TriggerShuffleFlow();
    }
}
