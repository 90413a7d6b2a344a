namespace Match3
{
    /// <summary>
    /// How a level returns to its map; one strategy per game context.
    /// </summary>
    public interface IMatch3GoToMap
    {
        void GoToMap();
    }
}
