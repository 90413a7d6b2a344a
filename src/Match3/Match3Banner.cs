using FendaDex;

namespace Match3
{
    /// <summary>
    /// A full-screen banner of the level's end (game over, bubble escaped, all goals completed).
    /// The screen flow hides the timed ones; a banner with autoHideTime above 0 hides itself that
    /// long after it shows (the bubble-escaped banner, for which the flow sets no timer).
    /// </summary>
    public class Match3Banner : TPScreenBase
    {
        public float autoHideTime;

        void Awake()
        {
            OnShow += StartAutoHide;
        }

        private void StartAutoHide()
        {
            if (autoHideTime > 0f)
            {
                FenviZo.RunWithDelay(autoHideTime, () =>
                {
                    if (this != null)
                    {
                        Hide();
                    }
                });
            }
        }
    }
}
