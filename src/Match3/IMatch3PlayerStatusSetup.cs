namespace Match3
{
    /// <summary>
    /// What the player's status records when a level starts (the life at stake); one strategy per game context.
    /// </summary>
    public interface IMatch3PlayerStatusSetup
    {
        void Setup();
    }
}
