using System;
using FendaDex;
using Valroren.ScreenFlow;

namespace Valroren.Utils
{
    /// <summary>
    /// Drives an initialization progress bar: while running it calls OnSetProgress every
    /// UPDATE_INTERVAL seconds so the owner can push the latest progress.
    /// </summary>
    public class ProgressBarStatusHandler
    {
        public const float UPDATE_INTERVAL = 0.1f;

        public InitializationProgressBar InitProgressBar { get; private set; }
        public Action OnSetProgress;

        private TPStopWatch _timer;

        public ProgressBarStatusHandler(InitializationProgressBar initProgressBar)
        {
            InitProgressBar = initProgressBar;
        }

        /// <summary>
        /// Empties the bar and starts the updates again.
        /// </summary>
        public void Reset()
        {
            Stop();
            InitProgressBar.InitializationProgress = 0f;
            _timer = FenviZo.RunWithDelay(UPDATE_INTERVAL, SetProgress, -1);
        }

        /// <summary>
        /// Stops the updates and fills the bar over the given time.
        /// </summary>
        public void ResetWithoutTimer(float fillTime)
        {
            Stop();
            InitProgressBar.FillTo(1f, fillTime);
        }

        public void Stop()
        {
            if (_timer != null && _timer.IsActive)
            {
                _timer.Kill();
            }

            _timer = null;
        }

        private void SetProgress()
        {
            if (OnSetProgress != null)
            {
                OnSetProgress();
            }
        }
    }
}
