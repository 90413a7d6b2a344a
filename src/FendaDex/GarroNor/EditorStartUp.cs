/*
 * Holds scene build-index constants and a stored-key name for editor play mode; GetSceneToLoad
 * gives the game initialization scene's index.
 */
namespace FendaDex.GarroNor
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class EditorStartUp
    {
        private const string SCENE_TO_LOAD_KEY = "sceneToLoad";
        private const int TP_LIBRARY_INITIALIZATION_SCENE_BUILD_INDEX = 0;
        private const int TP_GAME_INITIALIZATION_SCENE_BUILD_INDEX = 1;

        private static void SetSceneToLoadAfterPlayModeStartScene(int sceneBuildIndex)
        {
        }

        private static void SetTpInitializationSceneAsPlayModeStartScene()
        {
        }

        /// <summary>
        /// Return the build index of SceneToLoad
        /// </summary>
        public static int GetSceneToLoad()
        {
            // The result is fixed at 1; SCENE_TO_LOAD_KEY is not read here, so any value stored
            // under it has no effect on the result.
            return TP_GAME_INITIALIZATION_SCENE_BUILD_INDEX;
        }
    }
}
