using System;
using System.Collections.Generic;
using FendaDex;
using UnityEngine;
using Valroren.HUD;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// Shows screens and popups by id on the scene's canvases (one per CanvasLayer), keeps the
    /// shown ones, queues scheduled popups until no popup is up, and loads scenes behind a
    /// loading screen. A screen id resolves to a config added with AddConfig, else to the
    /// ScreenConfig at Resources "Screens/&lt;id&gt;" (whose prefab is at "Popups/&lt;id&gt;").
    /// </summary>
    public class ScreenManager : TPSingleton<ScreenManager>
    {
        public const string SCREEN_CONFIGS_PATH = "Screens";

        public Canvas defaultCanvas;
        public Canvas popupCanvas;
        public Canvas overlayCanvas;

        private readonly List<ScreenConfig> _addedConfigs = new List<ScreenConfig>();
        private readonly List<KeyValuePair<ScreenConfig, TPScreenBase>> _shownScreens = new List<KeyValuePair<ScreenConfig, TPScreenBase>>();
        private readonly List<string> _scheduledScreens = new List<string>();

        protected override void Awake()
        {
            base.Awake();
            EnsureCanvases();
        }

        public TPScreenBase ShowPopup(string screenId)
        {
            return ShowPopup<TPScreenBase>(screenId);
        }

        /// <summary>
        /// Instantiates the screen on its canvas and shows it; callback runs when it is shown.
        /// Null when the id is unknown or its prefab is not a T.
        /// </summary>
        public T ShowPopup<T>(string screenId, Action callback = null) where T : TPScreenBase
        {
            ScreenConfig config = GetConfig(screenId);
            if (config == null || config.prefab == null)
            {
                FenleLix.LogError("ScreenManager: no screen config for " + screenId);
                return null;
            }

            T screen = Instantiate(config.prefab.gameObject, GetCanvas(config.canvasLayer).transform).GetComponent<T>();
            if (screen == null)
            {
                FenleLix.LogError("ScreenManager: screen " + screenId + " is not a " + typeof(T).Name);
                return null;
            }

            screen.name = screenId;
            var entry = new KeyValuePair<ScreenConfig, TPScreenBase>(config, screen);
            _shownScreens.Add(entry);
            // Added before any caller's handler, so the screen no longer counts as shown when
            // they run.
            screen.OnHide += () =>
            {
                _shownScreens.Remove(entry);
                HUDController.Refresh();
            };

            screen.Show(callback);
            HUDController.Refresh();
            return screen;
        }

        public TPScreenBase GetShownPopup(string screenId)
        {
            return GetShownPopup<TPScreenBase>(screenId);
        }

        /// <summary>
        /// The latest shown (not yet hidden) screen with the id, or null.
        /// </summary>
        public T GetShownPopup<T>(string screenId) where T : TPScreenBase
        {
            for (int i = _shownScreens.Count - 1; i >= 0; i--)
            {
                var screen = _shownScreens[i].Value;
                if (screen != null && _shownScreens[i].Key.screenId == screenId)
                {
                    return screen as T;
                }
            }

            return null;
        }

        public bool HasShownPopups()
        {
            _shownScreens.RemoveAll(entry => entry.Value == null);
            return _shownScreens.Count > 0;
        }

        /// <summary>
        /// Configs of the shown screens, oldest first.
        /// </summary>
        public IEnumerable<ScreenConfig> GetShownConfigs()
        {
            foreach (var entry in _shownScreens)
            {
                if (entry.Value != null)
                {
                    yield return entry.Key;
                }
            }
        }

        /// <summary>
        /// The popup opens once no other screen is up.
        /// </summary>
        public void SchedulePopup(string screenId)
        {
            _scheduledScreens.Add(screenId);
        }

        public void UnscheduleScreen(string screenId)
        {
            _scheduledScreens.RemoveAll(id => id == screenId);
        }

        public Canvas GetCanvas(CanvasLayer layer)
        {
            EnsureCanvases();
            switch (layer)
            {
                case CanvasLayer.POPUP:
                    return popupCanvas;
                case CanvasLayer.OVERLAY:
                    return overlayCanvas;
                default:
                    return defaultCanvas;
            }
        }

        public void LoadScene(string sceneName, float minTime, LoadingScreenBase loadingScreenPrefab = null)
        {
            TPLoadingScreenManager.LoadScene(sceneName, loadingScreenPrefab, minTime);
        }

        public void AddConfig(ScreenConfig config)
        {
            if (config != null && !_addedConfigs.Contains(config))
            {
                _addedConfigs.Add(config);
            }
        }

        public void RemoveConfig(ScreenConfig config)
        {
            _addedConfigs.Remove(config);
        }

        private ScreenConfig GetConfig(string screenId)
        {
            for (int i = _addedConfigs.Count - 1; i >= 0; i--)
            {
                if (_addedConfigs[i] != null && _addedConfigs[i].screenId == screenId)
                {
                    return _addedConfigs[i];
                }
            }

            return Resources.Load<ScreenConfig>(SCREEN_CONFIGS_PATH + "/" + screenId);
        }

        /// <summary>
        /// Canvases not set in the scene are made as children, so a component that wakes before
        /// this one still finds them.
        /// </summary>
        private void EnsureCanvases()
        {
            if (defaultCanvas == null)
            {
                defaultCanvas = CreateCanvas("DefaultCanvas", 0);
            }

            if (popupCanvas == null)
            {
                popupCanvas = CreateCanvas("PopupCanvas", 10);
            }

            if (overlayCanvas == null)
            {
                overlayCanvas = CreateCanvas("OverlayCanvas", 20);
            }
        }

        private Canvas CreateCanvas(string canvasName, int sortingOrder)
        {
            var canvasObject = new GameObject(canvasName);
            canvasObject.transform.SetParent(transform, false);
            var canvas = canvasObject.AddComponent<Canvas>();
            canvas.sortingOrder = sortingOrder;
            return canvas;
        }

        private void Update()
        {
            if (_scheduledScreens.Count > 0 && !HasShownPopups())
            {
                string screenId = _scheduledScreens[0];
                _scheduledScreens.RemoveAt(0);
                ShowPopup(screenId);
            }
        }
    }
}
