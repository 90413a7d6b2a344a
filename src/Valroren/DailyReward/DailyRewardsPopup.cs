using FendaDex;

namespace Valroren.DailyReward
{
    /// <summary>
    /// The daily reward popup; only closes.
    /// </summary>
    public class DailyRewardsPopup : PopupBase
    {
    }
}
