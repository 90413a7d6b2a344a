using System;

namespace Valroren.Skins
{
    /// <summary>
    /// A skin entry: what it replaces is named by id.
    /// </summary>
    [Serializable]
    public class BaseSkin
    {
        public string id;
    }
}
