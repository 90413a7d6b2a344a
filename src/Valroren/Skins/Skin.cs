/*
 * Groups skin definitions by kind, with each dictionary mapping a string key to an image, text,
 * prefab, layout, raw image, audio or text-effect skin. Because this is a struct with no
 * initializers, each dictionary is null until it is assigned.
 */
using System.Collections.Generic;

namespace Valroren.Skins
{
    public struct Skin
    {
        public Dictionary<string, ImageSkin> imageSkins;
        public Dictionary<string, TextSkin> textSkins;
        public Dictionary<string, PrefabSkin> prefabSkins;
        public Dictionary<string, LayoutSkin> layoutSkins;
        public Dictionary<string, RawImageSkin> rawImageSkins;
        public Dictionary<string, AudioSkin> AudioSkins;
        public Dictionary<string, TextEffectSkin> TextEffects;
    }
}
