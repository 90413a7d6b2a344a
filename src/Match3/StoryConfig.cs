using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The story: chapters of days of narratives and missions (Resources
    /// "Configs/CityBuilding/StoryConfig").
    /// </summary>
    [CreateAssetMenu(menuName = "Citybuilding/StoryConfig", fileName = "StoryConfig")]
    public class StoryConfig : ScriptableObject
    {
        public List<ChapterConfig> chapters = new List<ChapterConfig>();
    }
}
