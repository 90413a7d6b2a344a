using System;

namespace Valroren.CityBuilding.Persistence
{
    /// <summary>
    /// The saved state of one map element: which state it shows and, for a customizable state,
    /// which option. MapDB keeps one per element id.
    /// </summary>
    [Serializable]
    public class MapElementState
    {
        public string ObjectId;
        public string CurrentStateId;
        public string OptionId;
    }
}
