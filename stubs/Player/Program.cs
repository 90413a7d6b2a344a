// The host's part: a console program playing Unity's player for the game. It sets the persistent data
// folder, starts the game-server stand-in, loads scene 0 (ValrorenInitialization) and runs the frame loop
// until the first game scene is active, printing the log; it exits non-zero when start-up did not finish.
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        const int MaxFrames = 3000;

        public static int Main(string[] args)
        {
            Application.persistentDataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Environment.CurrentDirectory, "PlayerData");
            // A development build, so that the game's own log (FenleLix) is printed.
            Debug.isDebugBuild = true;
            bool started = StartGame();
            Engine.RunFrames(30);
            Application.Quit();
            Engine.Frame();
            GameServer.Stop();

            Debug.Log(started ? "Start-up reached the first game scene" : "Start-up did not finish within " + MaxFrames + " frames");
            return started ? 0 : 1;
        }

        /// <summary>Starts the game-server stand-in and the game from scene 0; answers whether the first game scene
        /// became active within MaxFrames. The tests start their shared game through it too.</summary>
        public static bool StartGame()
        {
            GameServer.Start();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Initialization);
            return Engine.RunUntil(Scenes.FirstGameSceneIsActive, MaxFrames);
        }
    }
}
