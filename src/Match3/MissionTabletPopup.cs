using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// The mission tablet: shows the current chapter and day and the missions of that day.
    /// </summary>
    public class MissionTabletPopup : PopupBase
    {
        public Text dayText;
        public Text missionsText;

        protected override void Awake()
        {
            base.Awake();
            int chapter = PlayerStatus.GetCurrentChapter();
            int day = PlayerStatus.GetCurrentDay();
            dayText.text = string.Format("{0}-{1}", chapter + 1, day + 1);

            DayConfig dayConfig = MissionManager.Instance.GetCurrentDayConfig();
            missionsText.text = dayConfig == null || dayConfig.missions == null ? "0" : dayConfig.missions.Count.ToString();
        }
    }
}
