using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// One layer of a TPBackground: its image, loaded in the screen's resolution variant, and a tint.
    /// </summary>
    [Serializable]
    public class TPBackgroundLayerConfig
    {
        public string imagePath;
        public Color tint = Color.white;

        public Sprite GetImage()
        {
            return TPSpriteManager.LoadSprite(imagePath);
        }
    }
}
