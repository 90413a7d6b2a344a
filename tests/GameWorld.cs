using GameServerStandIn;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The game, started once per test run from scene 0 as the Player starts it; the tests then drive its frame loop.
    static class GameWorld
    {
        static bool started;

        public static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            GameServer.Start();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Initialization);
            Assert.True(Engine.RunUntil(Scenes.FirstGameSceneIsActive, 3000), "start-up did not reach the first game scene");
        }

        /// <summary>Runs frames until the condition holds; fails the test when it does not within the frames given.</summary>
        public static void RunUntil(System.Func<bool> condition, int maxFrames = 600)
        {
            Assert.True(Engine.RunUntil(condition, maxFrames), "the condition did not hold within " + maxFrames + " frames");
        }
    }
}
