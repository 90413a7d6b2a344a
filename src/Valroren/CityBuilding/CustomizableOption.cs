using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// One look a customizable map element can take: its id, the prefab shown and its price.
    /// </summary>
    public class CustomizableOption : ScriptableObject
    {
        public string OptionId;
        public GameObject OptionObj;
        public int Price;
    }
}
