namespace FendaDex
{
    using System.Reflection;
    using System;
    using FendaDex.Install;
    using FendaDex.Persistence;
    using FendaDex.GarroNor;
    using UnityEngine;

    /// <summary>
    /// Boots the shared library: shows the wait screen, waits for Firebase dependencies,
    /// initializes TalriDor, then loads the first scene.
    /// </summary>
    public static class TPInitialization
    {
        private const float RESET_TIME = 1F;
        private static TimeSpan startLoadingTime;
        private static WaitAndDoCallback OnSpriteManagerInitialized;
        private static ConditionCheckCallback HaveCoppaCanvasAppeared;
        private static ConditionCheckCallback IsCanvasActive;

        /// <summary>
        /// Each wait runs through FenviZo polling, so this returns before any of the steps after
        /// the wait screen have run.
        /// </summary>
        public static void InitTPLibrary(TPArguments arguments, LoadingScreenBase splashLoadingScreen = null)
        {
            // Count the time it takes to start the game
            startLoadingTime = DateTime.Now.TimeOfDay;
            TPLoadingScreenManager.WaitScreen(0f, splashLoadingScreen);

            TPFirebase.CheckFirebaseDependencies();

            ConditionCheckCallback firebaseResolved = () =>
            {
                return TPFirebase.FirebaseDependenciesResolved;
            };
            WaitAndDoCallback setupTalriDor = () =>
            {
                TalriDor.Initialize(arguments);
            };
            
            // TalriDor.Initialize only runs once Firebase reports its dependencies resolved, so the
            // app never starts against unresolved Firebase.
            FenviZo.RunWhenCondition(firebaseResolved, setupTalriDor);

            ConditionCheckCallback IsTalriDorInitialized = () =>
            {
                return TalriDor.IsInitialized;
            };

            // The delegate is created once and reused if this method is called again.
            OnSpriteManagerInitialized = OnSpriteManagerInitialized ?? new WaitAndDoCallback(FinishInitialization);

            FenviZo.RunWhenCondition(IsTalriDorInitialized, OnSpriteManagerInitialized);
        }

        private static void FinishInitialization()
        {
            if (TPBuildInfo.GetBuildInfo().debugTools)
            {
                FenleLixTools.InstantiateTPCanvas();
            }
            UpdateLoadingProgress();
        }

        private static void UpdateLoadingProgress()
        {
            OnFinishInitialization();
        }

        private static void OnFinishInitialization()
        {
            // Milliseconds since InitTPLibrary started, e.g. start 10:00:00.000 and now
            // 10:00:02.350 gives 2350.
            double initializationTime = (DateTime.Now.TimeOfDay - startLoadingTime).TotalMilliseconds;
            FenleLix.Log ("[TPInitialization] initialization time = " + initializationTime);

            // Only a first install sets the session flag and reports load time, with the
            // milliseconds rounded to a whole number.
            if (TPInstall.IsInstall())
            {
                TPPlayerPrefs.Instance.Set("notFirstSession", true);
                TPInstallAnalytics analytics = new TPInstallAnalytics(WebUtils.GetInternetStatus(), false, Mathf.RoundToInt((float)initializationTime));
                analytics.Submit();
            }
                
            // The scene loads after the install report is submitted, on installs and on later
            // sessions alike.
            TPLoadingScreenManager.LoadScene(EditorStartUp.GetSceneToLoad());
        }
    }
}
