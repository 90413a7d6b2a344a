namespace Match3
{
    /// <summary>
    /// What a won stage commits (statistics, the life at stake, the next stage); one strategy per
    /// game context.
    /// </summary>
    public interface IMatch3EndGameWin
    {
        void CommitStageClear();
    }
}
