/*
 * Adds no members to BaseSkin; [Serializable] lets Unity store instances.
 */
using System;

namespace Valroren.Skins
{
    [Serializable]
    public class TextEffectSkin : BaseSkin
    {
    }
}
