using System;

namespace Valroren.Skins
{
    /// <summary>
    /// Sound to play instead of the one named by id.
    /// </summary>
    [Serializable]
    public class AudioSkin : BaseSkin
    {
        public string AudioKey;
    }
}
