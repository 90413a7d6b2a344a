using FendaDex;

namespace Match3
{
    /// <summary>
    /// Tells the player a reward needs the whole video; only closes.
    /// </summary>
    public class WatchWholeVideoPopup : PopupBase
    {
    }
}
