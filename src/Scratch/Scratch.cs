using System.Collections.Generic;
using UnityEngine;
namespace Valroren.CityBuilding
{
    public class StoryDLCManager
    {
        public static StoryDLCManager Instance { get; } = new StoryDLCManager();
        public List<IStoryPackage> LoadedDLCs = new List<IStoryPackage> { new ResourcesStoryPackage() };
    }
}
namespace Valroren.ScreenFlow
{
    public class ScreenManager : MonoBehaviour
    {
        public static ScreenManager instance;
        public Canvas popupCanvas;
        void Awake() { instance = this; }
    }
}
namespace Match3 { public class MissionStatus { public int id; } }
