/*
 * Asset describing one map element: its id, position, static states, initial state and an optional
 * customizable state. It also offers checks that classify a state id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valroren.CityBuilding
{
    [CreateAssetMenu(menuName = "Citybuilding/MapElementConfig")]
    public class MapElementConfig : ScriptableObject
    {
        public string ObjId;
        public Vector3 Position;
        public List<StaticMapElementState> States;
        public string InitialState;
        public CustomizableMapElementState CustomizableState;

        private readonly string EMPTY_STATE = "NONE";

        /// <summary>
        /// A match with the customizable state returns false first. Otherwise the result is true
        /// when a static state id matches, or when the id equals "NONE" in any case and States has
        /// at least one entry. For example, "none" returns true with one static state and false
        /// with none.
        /// </summary>
        public bool IsStaticState(string actualElementState)
        {
            if (CustomizableState != null && !string.IsNullOrEmpty(CustomizableState.StateId)
                                          && CustomizableState.StateId.Equals(actualElementState))
            {
                return false;
            }

            foreach (var state in States)
            {
                if (state.StateId.Equals(actualElementState)
                    || actualElementState.ToUpper().Equals(EMPTY_STATE))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsCustomizableState(string stateId)
        {
            if (CustomizableState != null && !string.IsNullOrEmpty(CustomizableState.StateId) && CustomizableState.StateId.Equals(stateId))
            {
                return true;
            }

            return false;
        }
    }
}
