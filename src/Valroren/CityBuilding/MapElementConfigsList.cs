/*
 * Asset holding the list of map element configs. FormerlySerializedAs lets assets serialized under
 * ChangeableObjectsConfig still load into Configs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Valroren.CityBuilding
{
    [CreateAssetMenu(menuName = "Citybuilding/MapElementsConfigList")]
    public class MapElementConfigsList : ScriptableObject
    {
        [FormerlySerializedAs("ChangeableObjectsConfig")]
        public List<MapElementConfig> Configs;
    }
}
