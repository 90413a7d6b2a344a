using UnityEngine;

namespace CityBuilding
{
    /// <summary>
    /// An entry of the mission tablet.
    /// </summary>
    public class TabletItem : MonoBehaviour
    {
    }
}
