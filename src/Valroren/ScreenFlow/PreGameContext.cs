namespace Valroren.ScreenFlow
{
    /// <summary>
    /// Where a pre-game screen was opened from.
    /// </summary>
    public enum PreGameContext
    {
        PreGame
    }
}
