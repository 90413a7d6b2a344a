/*
 * Tracks the user's current screen and reports it through SyriVik. The active scene counts as the
 * screen until popups are added. Each added popup becomes current, and removing the last one
 * restores the scene. Every change shifts the current screen into previous_screen and the previous
 * one into previous_screen_2, then sends a "screen" event. Loading a scene clears the popup list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace FendaDex
{
    public class ScreenAnalytics : IScreenAnalytics
    {
        IAnalytics analytics;
        public ScreenAnalytics(IAnalytics analytics)
        {
            this.analytics = analytics;
        }

    }

    public class ScreenTracker : MonoBehaviour {

        //Popup Stack
        static readonly List<String> popups = new List<String>();

        // Current 
        static bool initialized = false;
        static string currentScreen;
        static string lastScreen;
        static string penultimateScreen;
        static string currentScene;

        const string CLONE_STRING = "(Clone)";

        const string CURRENT_SCREEN = "current_screen";
        const string PREVIOUS_SCREEN = "previous_screen";
        const string PREVIOUS_SCREEN_2 = "previous_screen_2";

        static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onSceneLoaded;
        
        /// <summary>
        /// The static entry points initialize on demand, so popups are tracked even before any
        /// ScreenTracker has run Awake.
        /// </summary>
        public static void AddPopup(string popupName)
        {
            if (!initialized)
                Initialize();

            popups.Add(popupName);
            SetCurrentScreen(popupName);
        }

        public static void RemovePopup(string popupName)
        {
            if (!initialized)
                Initialize();

            // Removing a popup while others remain leaves the current screen unchanged. The scene
            // is restored only when the list becomes empty.
            popups.Remove(popupName);

            if (popups.Count < 1)
                SetCurrentScreen(currentScene);
        }

        private static string CleanObjectName(string name)
        {
            // Cuts everything from the first "(Clone)" onward, so "ShopPopup(Clone)" becomes
            // "ShopPopup".
            return name.Contains(CLONE_STRING) ? name.Substring(0, name.IndexOf(CLONE_STRING, StringComparison.InvariantCulture)) : name;
        }

        static void SetCurrentScreen(string screenName)
        {
            // History shifts oldest first: lastScreen moves to penultimateScreen before
            // currentScreen overwrites lastScreen.
            if (lastScreen != null)
            {
                penultimateScreen = lastScreen;
                SyriVik.Instance.SetUserProperty(PREVIOUS_SCREEN_2, penultimateScreen);
            }

            if (currentScreen != null)
            {
                lastScreen = currentScreen;
                SyriVik.Instance.SetUserProperty(PREVIOUS_SCREEN, lastScreen);
            }

            currentScreen = CleanObjectName(screenName);
            SyriVik.Instance.SetUserProperty(CURRENT_SCREEN, currentScreen);
            SyriVik.Instance.SetScreen(currentScreen);

            List<AnalyticsParameter> analyticsParameters = new List<AnalyticsParameter>();
            analyticsParameters.Add(new AnalyticsParameter("screen_name", currentScreen));
            SyriVik.Instance.SendEvent("screen", analyticsParameters);
        }

        static void Initialize()
        {
            currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            SetCurrentScreen(currentScene);

            // The lambda is created once, so the same delegate instance is added to sceneLoaded on
            // each initialization.
            if (onSceneLoaded == null)
            {
                onSceneLoaded = (scene, mode) =>
                {
                    popups.Clear();

                    currentScene = scene.name;
                    SetCurrentScreen(scene.name);
                };
            }
            

            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;

            initialized = true;
        }

        void Awake()
        {
            Initialize();
        }
    }
}
