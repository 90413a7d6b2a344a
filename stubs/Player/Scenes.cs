// The host's part: the scenes of the game's build. Scene content is engine data, not code: each builder makes
// only the objects that the game's code expects to find in that scene.
using FendaDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valroren;

namespace Player
{
    public static class Scenes
    {
        public const int Initialization = 0;
        public const int FirstGameScene = 1;

        public static void Register()
        {
            Engine.RegisterScene(Initialization, "Initialization", BuildInitialization);
            Engine.RegisterScene(FirstGameScene, "MapScene", null);
        }

        public static bool FirstGameSceneIsActive()
        {
            // The scene is asked first: TalriDor is first touched by scene 0, as in the game.
            return SceneManager.GetActiveScene().buildIndex == FirstGameScene && TalriDor.IsInitialized;
        }

        // Scene 0: one GameObject with ValrorenInitialization, its splash screen the default loading screen.
        static void BuildInitialization()
        {
            var initialization = new GameObject("ValrorenInitialization").AddComponent<ValrorenInitialization>();
            initialization.SplashLoadingScreen = Resources.Load<LoadingScreenBase>("TPDefaultLoadingScreen");
        }
    }
}
