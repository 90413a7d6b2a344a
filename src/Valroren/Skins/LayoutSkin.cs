/*
 * Serializable skin entry that carries only BaseSkin's id; it adds no field.
 */
using System;

namespace Valroren.Skins
{
    [Serializable]
    public class LayoutSkin : BaseSkin
    {
    }
}
