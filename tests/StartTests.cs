/*
 * Tests of program start-up and the framework underneath it. They check the scene that start-up
 * reaches, that every TalriDor module is present, and how the fixture version moves into player
 * prefs. They also check fixture ordering, the order of lifecycle notifications, the loading
 * screen, the frame-driven timers and instance pooling. Each test starts from GameWorld.Start.
 */
using System.Collections.Generic;
using System.Linq;
using FendaDex;
using FendaDex.Fixture;
using FendaDex.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valroren;
using Xunit;

namespace Tests
{
    // The program's start: scene 0 -> ValrorenInitialization -> TalriDor -> the first game scene, and the
    // framework pieces the start rests on.
    public class StartTests
    {
        /// <summary>
        /// Runs before every Fact, because xUnit builds a new instance each time.
        /// </summary>
        public StartTests()
        {
            GameWorld.Start();
        }

        [Fact]
        public void StartUpReachesTheFirstGameSceneWithEveryModule()
        {
            Assert.True(TalriDor.IsInitialized);
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            object[] modules = { TalriDor.Ads, TalriDor.RemoteConfig, TalriDor.DLC, TalriDor.Credits, TalriDor.Shop, TalriDor.Social,
                TalriDor.Clocks, TalriDor.LocalSave, TalriDor.CloudSave, TalriDor.Rating, TalriDor.Audio, TalriDor.Login,
                TalriDor.PrivacyPolicy, TalriDor.InstanceManager, TalriDor.CoroutineManager };
            // Any module left null would make the array contain null.
            Assert.DoesNotContain(null, modules);
        }

        [Fact]
        public void FixtureVersionMovesIntoPlayerPrefsOnceAndNeverOverwrites()
        {
            var prefs = TPPlayerPrefs.Instance;
            int stored = prefs.Get("GameFixVersion", -1);
            // Setting the legacy key to stored + 5 makes a copy into GameFixVersion easy to spot.
            PlayerPrefs.SetInt("FixtureVersion", stored + 5);

            new GameObject("second start").AddComponent<ValrorenInitialization>();
            Engine.Frame();
            // GameFixVersion already exists, so the second initialization leaves it untouched.
            Assert.Equal(stored, prefs.Get("GameFixVersion", -1));

            prefs.DeleteValue("GameFixVersion");
            new GameObject("third start").AddComponent<ValrorenInitialization>();
            Engine.Frame();
            // With GameFixVersion deleted, initialization copies the legacy FixtureVersion value
            // across.
            Assert.Equal(stored + 5, prefs.Get("GameFixVersion", -1));
            prefs.Set("GameFixVersion", stored);
        }

        /// <summary>
        /// The fixtures are handed out in the order 3, 1, 2, so the test can check that the manager
        /// sorts them by version. Each one records its version when it runs.
        /// </summary>
        class Fixtures : IFixturesProvider
        {
            public readonly List<int> ran = new List<int>();
            public int TargetVersion => 3;

            public Dictionary<int, System.Action> GetFixturesByVersion()
            {
                return new Dictionary<int, System.Action> { { 3, () => ran.Add(3) }, { 1, () => ran.Add(1) }, { 2, () => ran.Add(2) } };
            }
        }

        [Fact]
        public void FixturesRunOnceInVersionOrderFromTheStoredVersion()
        {
            var prefs = TPPlayerPrefs.Instance;
            int stored = prefs.Get("GameFixVersion", 0);
            // With the stored version at 1, only fixtures above it should run, 2 and then 3. The
            // second run finds version 3 and runs nothing.
            prefs.Set("GameFixVersion", 1);
            var fixtures = new Fixtures();

            FixtureManagerFactory.Create(fixtures).RunFixtures();
            FixtureManagerFactory.Create(fixtures).RunFixtures();

            Assert.Equal(new[] { 2, 3 }, fixtures.ran);
            Assert.Equal(3, prefs.Get("GameFixVersion", 0));
            prefs.Set("GameFixVersion", stored);
        }

        /// <summary>
        /// Records each lifecycle notification as its name plus the event. Initialize and
        /// Initialized add nothing.
        /// </summary>
        class RecordingModule : ITPAppComponent
        {
            readonly string name;
            readonly List<string> calls;

            public RecordingModule(string name, List<string> calls)
            {
                this.name = name;
                this.calls = calls;
            }

            public void Initialize() { }
            public void Shutdown() { calls.Add(name + " shutdown"); }
            public void NotifyAppPause() { calls.Add(name + " pause"); }
            public void NotifyAppResume() { calls.Add(name + " resume"); }
            public void NotifyGotFocus() { calls.Add(name + " focus"); }
            public void NotifyLostFocus() { calls.Add(name + " blur"); }
            public void ForcePersist() { calls.Add(name + " persist"); }
            public bool Initialized() { return true; }
        }

        [Fact]
        public void LifecycleReachesModulesInOrderAndPauseInReverse()
        {
            var calls = new List<string>();
            // The coroutine manager is cast to the lifecycle manager, which is where modules are
            // registered.
            var lifecycle = (TalriDorLifecycleManager)TalriDor.CoroutineManager;
            lifecycle.RegisterModule(new RecordingModule("a", calls));
            lifecycle.RegisterModule(new RecordingModule("b", calls));

            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
            Engine.SendApplicationFocus(false);
            Engine.SendApplicationFocus(true);
            TalriDor.LocalSave.Save();

            // Pause and lost focus reach modules in reverse registration order. Resume, focus and
            // persist go in registration order. LocalSave.Save triggers ForcePersist on each
            // module.
            Assert.Equal(new[] { "b pause", "a pause", "a resume", "b resume", "b blur", "a blur", "a focus", "b focus", "a persist", "b persist" }, calls);
        }

        [Fact]
        public void LoadingScreenShowsDuringASceneLoadAndHidesAfter()
        {
            var screen = TPLoadingScreenManager.LoadScene(SceneManager.GetActiveScene().name, null);
            Assert.True(screen != null && screen.gameObject.activeInHierarchy);

            // Unity's == treats a destroyed object as null, so this waits until the loading screen
            // has been destroyed.
            GameWorld.RunUntil(() => screen == null);
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TimersFireOnTheFrameLoop()
        {
            int delayed = 0, repeated = 0, onCondition = 0, onTimeout = 0;
            bool condition = false;
            FenviZo.RunWithDelay(0.5f, () => delayed++);
            // Runs every 0.1 seconds, three times.
            FenviZo.RunWithDelay(0.1f, () => repeated++, 3);
            FenviZo.RunWhenCondition(() => condition, () => onCondition++);
            // The condition is never true, so only the 0.3-second timeout can fire this action.
            FenviZo.RunWhenConditionOrTimeout(() => false, () => onTimeout++, 0.3f);

            Engine.RunFrames(5);
            Assert.Equal(0, delayed);
            Assert.Equal(0, onCondition);
            // onCondition is still 0 up to here. Setting the flag lets the waiting action fire on
            // later frames.
            condition = true;
            Engine.RunFrames(30);

            // The delay and the condition each fire once, the repeat runs three times, and the
            // timeout fires once.
            Assert.Equal(new[] { 1, 3, 1, 1 }, new[] { delayed, repeated, onCondition, onTimeout });
        }

        [Fact]
        public void InstanceManagerPoolsRecycleAndStoreInstances()
        {
            var prefab = Resources.Load<GameObject>("TPDefaultLoadingScreen");
            var pool = TalriDor.InstanceManager;
            pool.PrewarmPool(prefab, 1);
            var first = pool.Instantiate(prefab);
            Assert.True(first.activeSelf);
            // The pool's Destroy deactivates the object rather than destroying it. One frame
            // passes before it is checked.
            pool.Destroy(first);
            Engine.Frame();
            Assert.True(first != null && !first.activeSelf);

            // The next Instantiate hands back the recycled object. The one after that has to
            // create a new instance.
            Assert.Same(first, pool.Instantiate(prefab));
            Assert.NotSame(first, pool.Instantiate(prefab));
        }
    }
}
