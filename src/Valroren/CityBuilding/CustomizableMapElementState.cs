using System;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The state of a map element in which the player picks its look among options.
    /// </summary>
    [Serializable]
    public class CustomizableMapElementState
    {
        public string StateId;
    }
}
