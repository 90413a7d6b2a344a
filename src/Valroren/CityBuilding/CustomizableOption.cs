using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// One look a customizable map element can take.
    /// </summary>
    public class CustomizableOption : ScriptableObject
    {
    }
}
