// The host's part: the scenes of the game's build. Scene content is engine data, not code: scene 0 is built here
// (the object holding ValrorenInitialization); every other scene is the prefab src/Resources/Scenes/<name>.json and
// the prefabs in src/Resources/Scenes/<name>/, which hold the objects that the game's code expects to find in it.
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
            string[] names = { "MapScene", "Match3", "EventMapScene" };
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                Engine.RegisterScene(FirstGameScene + i, name, () => BuildFromPrefab(name));
            }
        }

        public static bool FirstGameSceneIsActive()
        {
            // The scene is asked first: TalriDor is first touched by scene 0, as in the game.
            return SceneManager.GetActiveScene().buildIndex == FirstGameScene && TalriDor.IsInitialized;
        }

        // Scene 0: DotweenInit and one GameObject with ValrorenInitialization, its splash screen the default loading screen.
        static void BuildInitialization()
        {
            Object.Instantiate(Resources.Load<GameObject>("DotweenInit"));
            var initialization = new GameObject("ValrorenInitialization").AddComponent<ValrorenInitialization>();
            initialization.SplashLoadingScreen = Resources.Load<LoadingScreenBase>("TPDefaultLoadingScreen");
        }

        static void BuildFromPrefab(string name)
        {
            var content = Resources.Load<GameObject>("Scenes/" + name);
            if (content != null)
            {
                Object.Instantiate(content).name = name;
            }
            foreach (var part in Resources.LoadAll<GameObject>("Scenes/" + name))
            {
                Object.Instantiate(part).name = part.name;
            }
        }
    }
}
