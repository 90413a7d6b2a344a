using System.Collections.Generic;
using UnityEngine;

namespace Valroren.Skins
{
    /// <summary>
    /// The skins of one skin group, per kind.
    /// </summary>
    [CreateAssetMenu(menuName = "Skins/SkinConfig", fileName = "SkinConfig")]
    public class SkinConfig : ScriptableObject
    {
        public string skinGroup;
        public List<ImageSkin> imageSkins = new List<ImageSkin>();
        public List<TextSkin> textSkins = new List<TextSkin>();
        public List<PrefabSkin> prefabSkins = new List<PrefabSkin>();
        public List<LayoutSkin> layoutSkins = new List<LayoutSkin>();
        public List<RawImageSkin> rawImageSkins = new List<RawImageSkin>();
        public List<AudioSkin> audioSkins = new List<AudioSkin>();
        public List<TextEffectSkin> textEffectSkins = new List<TextEffectSkin>();
    }
}
