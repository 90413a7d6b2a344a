using System.Collections.Generic;
using System.Linq;
using FendaDex;
using Firebase.Analytics;
using Match3;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Valroren.ScreenFlow;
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
            Assert.True(Program.StartGame(), "start-up did not reach the first game scene");
        }

        /// <summary>Runs frames until the condition holds; fails the test when it does not within the frames given.</summary>
        public static void RunUntil(System.Func<bool> condition, int maxFrames = 600)
        {
            Assert.True(Engine.RunUntil(condition, maxFrames), "the condition did not hold within " + maxFrames + " frames");
        }

        /// <summary>Presses the button at that path under the owner, as the player does.</summary>
        public static void Press(Component owner, string button)
        {
            owner.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>How many analytics events were logged so far: the mark that Events counts from.</summary>
        public static int EventCount
        {
            get
            {
                lock (FirebaseAnalytics.LoggedEvents)
                {
                    return FirebaseAnalytics.LoggedEvents.Count;
                }
            }
        }

        /// <summary>The parameters of each analytics event of that name logged since the mark (all when none is given).</summary>
        public static List<Dictionary<string, object>> Events(string name, int since = 0)
        {
            lock (FirebaseAnalytics.LoggedEvents)
            {
                return FirebaseAnalytics.LoggedEvents.Skip(since).Where(e => e.Key == name).Select(e => e.Value).ToList();
            }
        }

        /// <summary>Runs frames until a popup with the id is shown (not yet hidden) and returns it.</summary>
        public static T WaitForPopup<T>(string id) where T : TPScreenBase
        {
            RunUntil(() => ScreenManager.instance != null && ScreenManager.instance.GetShownPopup(id) != null, 1200);
            return ScreenManager.instance.GetShownPopup<T>(id);
        }

        // Lives go through the LivesManager, which keeps the count the game charges.
        public static void SetLives(int lives)
        {
            LivesManager.instance.IncreaseLives(lives - LivesManager.instance.CurrentLives, "test");
        }

        // Every rewarded network that can serve the ad closes it before its end (or, false, plays it to the end).
        public static void SetRewardedVideosClosedEarly(bool closedEarly)
        {
            IronSource.SimulateNoReward = closedEarly;
            Vungle.SimulateNoReward = closedEarly;
            AudienceNetwork.RewardedVideoAd.SimulateNoReward = closedEarly;
        }
    }
}
