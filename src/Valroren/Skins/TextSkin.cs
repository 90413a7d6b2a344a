/*
 * An empty BaseSkin subtype, marked [Serializable] for Unity serialization.
 */
using System;

namespace Valroren.Skins
{
    [Serializable]
    public class TextSkin : BaseSkin
    {
    }
}
