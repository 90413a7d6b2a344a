using System;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// One fixed look of a map element: the newer name of ChangeState (its prefab and change fx),
    /// with the state id under the newer name StateId. The map builds and swaps these through
    /// ChangeableObject like any ChangeState.
    /// </summary>
    [Serializable]
    public class StaticMapElementState : ChangeState
    {
        public string StateId
        {
            get { return stateId; }
            set { stateId = value; }
        }
    }
}
