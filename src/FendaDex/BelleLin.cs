using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// One layer of a Background: its image, loaded in the screen's resolution variant, and a tint.
    /// </summary>
    [Serializable]
    public class BelleLin
    {
        public string imagePath;
        public Color tint = Color.white;

        public Sprite GetImage()
        {
            return SpriteManager.LoadSprite(imagePath);
        }
    }
}
