namespace FendaDex
{
    /// <summary>
    /// Marks the screen-analytics helper (ScreenAnalytics); it declares no members.
    /// </summary>
    public interface IScreenAnalytics
    {
    }
}
