using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The chapter a story package brings: its number and name. The map reads none of it.
    /// </summary>
    public class ChapterDLCConfig : ScriptableObject
    {
        public int Chapter;
        public string ChapterName;
    }
}
