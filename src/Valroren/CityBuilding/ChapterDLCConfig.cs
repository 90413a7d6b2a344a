using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The chapter a story pack holds.
    /// </summary>
    [CreateAssetMenu(menuName = "Citybuilding/ChapterDLCConfig", fileName = "ChapterDLCConfig")]
    public class ChapterDLCConfig : ScriptableObject
    {
        public int chapter;
    }
}
