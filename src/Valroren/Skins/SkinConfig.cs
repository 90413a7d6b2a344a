using System.Collections.Generic;
using UnityEngine;

namespace Valroren.Skins
{
    /// <summary>
    /// The skins of one skin group, per kind the game looks up (prefabs and sounds).
    /// </summary>
    [CreateAssetMenu(menuName = "Skins/SkinConfig", fileName = "SkinConfig")]
    public class SkinConfig : ScriptableObject
    {
        public string skinGroup;
        public List<PrefabSkin> prefabSkins = new List<PrefabSkin>();
        public List<AudioSkin> audioSkins = new List<AudioSkin>();
    }
}
