using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The story's progress: the story is finished once the player's chapter is past the last
    /// chapter of the story config. Chapter and day are 0-based.
    /// </summary>
    public class MissionManager : TPSingleton<MissionManager>
    {
        public const string STORY_CONFIG_PATH = "Configs/CityBuilding/StoryConfig";

        private StoryConfig _storyConfig;

        public StoryConfig StoryConfig
        {
            get
            {
                if (_storyConfig == null)
                {
                    _storyConfig = Resources.Load<StoryConfig>(STORY_CONFIG_PATH);
                }

                return _storyConfig;
            }
        }

        public static bool GetPlayerFinishedStory()
        {
            var storyConfig = Instance.StoryConfig;
            int chapters = storyConfig == null ? 0 : storyConfig.chapters.Count;
            return PlayerStatus.GetCurrentChapter() >= chapters;
        }

        /// <summary>
        /// Null when the chapter or day is past the story.
        /// </summary>
        public DayConfig GetCurrentDayConfig()
        {
            int chapter = PlayerStatus.GetCurrentChapter();
            int day = PlayerStatus.GetCurrentDay();
            if (StoryConfig == null || chapter >= StoryConfig.chapters.Count || StoryConfig.chapters[chapter].days.Count <= day)
            {
                return null;
            }

            return StoryConfig.chapters[chapter].days[day];
        }

        /// <summary>
        /// Forgets the day's active and completed missions and completed narratives.
        /// </summary>
        public void ClearDataForNextDay()
        {
            PlayerStatus.SetActiveMissions(string.Empty);
            PlayerStatus.SetCompletedMissions(string.Empty);
            PlayerStatus.SetCompletedNarratives(string.Empty);
        }
    }
}
