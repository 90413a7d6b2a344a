using CityBuilding;
using FendaDex;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// Opens the lives popup (the refill-lives popup) and schedules the notification prompt.
    /// </summary>
    public class LivesScreenFlow : TPSingleton<LivesScreenFlow>
    {
        public const string REFILL_LIVES_POPUP_ID = "refillLivesPopup";
        public const string IOS_LOCAL_NOTIFICATION_POPUP_ID = "IOSLocalNotificationPopUp";
        public const string LIVES_POPUP_OPEN_SOUND = "sfx_interface_popup_lives_open";

        public RefillLivesPopUp ShowLivesPopup(bool silent)
        {
            return ShowRefillLivesPopup(silent);
        }

        /// <summary>
        /// A refill popup already up is returned as it is; silent skips the opening sound.
        /// </summary>
        public RefillLivesPopUp ShowRefillLivesPopup(bool silent)
        {
            var shown = ScreenManager.instance.GetShownPopup<RefillLivesPopUp>(REFILL_LIVES_POPUP_ID);
            if (shown != null)
            {
                return shown;
            }

            if (!silent)
            {
                TalriDor.Audio.PlaySound(LIVES_POPUP_OPEN_SOUND);
            }

            var popup = ScreenManager.instance.ShowPopup<RefillLivesPopUp>(REFILL_LIVES_POPUP_ID);
            FenleLix.Assert(popup != null, "LivesScreenFlow: refill lives popup is null!");
            return popup;
        }

        public void ShowIOSLocalNotificationPopUp()
        {
            ScreenManager.instance.SchedulePopup(IOS_LOCAL_NOTIFICATION_POPUP_ID);
        }
    }
}
