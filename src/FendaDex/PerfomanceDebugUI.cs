using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using NaughtyAttributes;

namespace FendaDex
{
    /// <summary>
    /// Displays the approximate number of frames per second and memory usage.
    /// </summary>
    public class PerfomanceDebugUI : MonoBehaviour
    {
        // Formating of the FPS DebugUI string
        private const string FPS_FORMAT = "{1:0.} fps ({0:0.0} ms)";

        // Formating of the memory DebugUI string
        private const string MEMORY_FORMAT = "{0:0.0} Mb";

        // Number of bytes in a MB
        private const float MEMORY_TO_MB = 1.0e-6f;

        // Number of miliseconds in a second
        private const float SEC_TO_MSEC = 1000.0f;

        [Required] public Text FpsText;
        [Required] public Text MemoryText;

        // How often the memory usage will refresh
        public float RefreshRateInSeconds = 2f;

        // Smoothness factor, used when computing performance EMA's.
        public float SmoothFactor = 0.10f;

        private float smoothDeltaTime;
        private float msec;
        private float fps;
        private float accumulatedTime;

        private void UpdateMemoryText()
        {
            // MEMORY_TO_MB is 1e-6, so this shows decimal megabytes: 2,500,000 allocated bytes
            // read as "2.5 Mb".
            MemoryText.text = Extensions.FormatInvariant(MEMORY_FORMAT, new object[] { Profiler.GetTotalAllocatedMemoryLong() * MEMORY_TO_MB });
        }

        private void UpdateFpsText()
        {
            // The format string shows argument {1} first, so fps comes before msec on screen even
            // though msec is passed first.
            FpsText.text = Extensions.FormatInvariant(FPS_FORMAT, new object[] { msec, fps });
        }

        void Start()
        {
            MemoryText.ThrowIfNull("MemoryText");
            FpsText.ThrowIfNull("FpsText");
            UpdateFpsText();
            UpdateMemoryText();
        }

        void Update()
        {
            // Update EMAs
            smoothDeltaTime = smoothDeltaTime + (Time.unscaledDeltaTime - smoothDeltaTime) * SmoothFactor;

            // Example: with SmoothFactor 0.1, an average of 16 ms and a 20 ms frame give 16.4 ms,
            // about 61 fps. The average starts at zero, so the first frame reads ten times the
            // real fps.
            msec = smoothDeltaTime * SEC_TO_MSEC;
            fps = 1 / smoothDeltaTime;

            UpdateFpsText();

            // Refresh memory footprint based on RefreshRateInSeconds
            accumulatedTime += Time.unscaledDeltaTime;

            // Resetting to zero drops any overshoot, so refreshes come slightly later than
            // RefreshRateInSeconds.
            if (accumulatedTime > RefreshRateInSeconds)
            {
                UpdateMemoryText();

                // Reset the accumulated time
                accumulatedTime = 0.0f;
            }
        }
    }
}
