using UnityEngine;

namespace Valroren.HUD
{
    /// <summary>
    /// One HUD element: its id, the group it belongs to, its prefab and whether it starts
    /// unlocked (a locked element stays hidden).
    /// </summary>
    [CreateAssetMenu(menuName = "HUD/HUDElementConfig", fileName = "HUDElementConfig")]
    public class HUDElementConfig : ScriptableObject
    {
        public string elementId;
        public string group;
        public HUDElement prefab;
        public bool unlockedByDefault = true;
    }
}
