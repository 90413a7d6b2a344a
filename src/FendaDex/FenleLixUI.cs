/*
 * Drives an in-game debug panel with four switchable views: recent log lines, build info, the raw
 * ads config and the parsed ads config. A static instance lets static methods reach the scene
 * object. RefreshLogs only marks it dirty, and Update copies the log history into a fixed pool of
 * 200 text entries on the next frame. The config strings are held in static fields so they can be
 * set before the panel exists, and Start copies them into the text fields.
 */
using System;
using System.Linq;
using FendaDex.Ads.Config;
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex
{
    public class FenleLixUI : MonoBehaviour
    {
        private static FenleLixUI instance;

        private const int LOG_COUNT = 200;

        [NaughtyAttributes.Required]
        public Canvas DebugCanvas;

        [NaughtyAttributes.Required]
        public RectTransform TextContainer;

        [NaughtyAttributes.Required]
        public Text TextEntryPrefab;

        [NaughtyAttributes.Required]
        public Text BuildInfoText;

        [NaughtyAttributes.Required]
        public Text AdsConfigText;

        [NaughtyAttributes.Required]
        public InputField AdsConfigParsedText;

        [NaughtyAttributes.Required]
        public ScrollRect AdsConfigScroll;

        [NaughtyAttributes.Required]
        public ScrollRect AdsConfigParsedScroll;

        [NaughtyAttributes.Required]
        public ScrollRect BuildInfoScroll;

        [NaughtyAttributes.Required]
        public ScrollRect LogsScroll;

        private Text[] debugLogsText;

        private double pressedTime;

        private bool dirty;
        /// <summary>
        /// The static setters can change these at any time, but this class copies them to the UI
        /// only in Start, so later changes are not shown.
        /// </summary>
        private static string adsConfig;
        private static string adsConfigParsed;
        
        public static void RefreshLogs()
        {
            // Does nothing when no panel exists or its canvas is hidden, including after
            // DestroyDebug has cleared the instance.
            if (instance == null || instance.DebugCanvas.gameObject.activeSelf == false)
            {
                return;
            }

            instance.dirty = true;
        }

        public static void SetAdsConfig(string configString)
        {
            adsConfig = configString;
        }

        public static void SetAdsParsedConfig(string config)
        {
            adsConfigParsed = config;
        }

        public void RefreshInstanceLogs()
        {
            var logs = FenleLix.GetLogHistory(LOG_COUNT);
            if (logs == null || debugLogsText == null)
            {
                return;
            }

            // Writes the history into the last slots. For example, with 50 logged lines writing
            // starts at slot 150, and with 200 or more it starts at slot 0.
            var index = LOG_COUNT - Mathf.Min(LOG_COUNT, FenleLix.LogCount);
            foreach (var log in logs)
            {
                debugLogsText[index].text = log;
                index++;
            }

            // Rebuilds the layout immediately so the container reflects the new text sizes this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(instance.TextContainer);
        }

        public void OnPressShowAdsConfig()
        {
            SwitchActiveLog(AdsConfigScroll.gameObject);
        }

        public void OnPressShowAdsConfigParsed()
        {
            SwitchActiveLog(AdsConfigParsedScroll.gameObject);
        }

        public void OnPressShowBuildInfo()
        {
            SwitchActiveLog(BuildInfoScroll.gameObject);
        }

        public void OnPressShowLogs()
        {
            SwitchActiveLog(LogsScroll.gameObject);
            RefreshLogs();
        }

        public void OnPressClearLogs()
        {
            FenleLix.ClearLogHistory();
            for (var i = 0; i < LOG_COUNT; ++i)
            {
                var index = 199 - i;
                debugLogsText[index].text = string.Empty;
            }
        }

        private static void SetBuildInfo()
        {
            var buildInfo = TPBuildInfo.GetBuildInfo();
            instance.BuildInfoText.text = buildInfo.ToString();
        }

        /// <summary>
        /// Shows only the target view and hides the other three.
        /// </summary>
        private void SwitchActiveLog(GameObject targetObject)
        {
            SetActiveLogObject(LogsScroll.gameObject, targetObject);
            SetActiveLogObject(BuildInfoScroll.gameObject, targetObject);
            SetActiveLogObject(AdsConfigScroll.gameObject, targetObject);
            SetActiveLogObject(AdsConfigParsedScroll.gameObject, targetObject);
        }

        private void SetActiveLogObject(GameObject gameObject, GameObject expectedObject)
        {
            gameObject.SetActive(gameObject == expectedObject);
        }

        public void OnPressDebugButton()
        {
            pressedTime = DateTime.Now.TimeOfDay.TotalSeconds;
        }

        /// <summary>
        /// A hold longer than two seconds, measured against the time of day recorded on press,
        /// hides the panel and detaches the static instance.
        /// </summary>
        public void OnReleaseDebugButton()
        {
            if (DateTime.Now.TimeOfDay.TotalSeconds - pressedTime > 2) //2s
            {
               DestroyDebug();
            }
        }

        private void DestroyDebug()
        {
            DebugCanvas.gameObject.SetActive(false);
            instance = null;
        }

        private void Awake()
        {
            DebugCanvas.ThrowIfNull(nameof(DebugCanvas));
            TextContainer.ThrowIfNull(nameof(TextContainer));
            TextEntryPrefab.ThrowIfNull(nameof(TextEntryPrefab));
            instance = this;
            // Entries are created from slot 199 down to slot 0, so slot 199 is the container's
            // first child.
            debugLogsText = new Text[LOG_COUNT];
            for (var i = 0; i < LOG_COUNT; ++i)
            {
                var index = 199 - i;
                debugLogsText[index] = Instantiate(TextEntryPrefab, TextContainer);
                debugLogsText[index].name = "Log{0}".FormatInvariant(index);
            }
        }       

        private void Start()
        {
            dirty = false;
            RefreshLogs();
            SetBuildInfo();
            instance.AdsConfigText.text = adsConfig;
            instance.AdsConfigParsedText.text = adsConfigParsed;
        }

        /// <summary>
        /// Merges any number of RefreshLogs calls within a frame into a single rebuild.
        /// </summary>
        private void Update()
        {
            if (dirty)
            {
                dirty = false;
                RefreshInstanceLogs();
            }
        }
    }
}
