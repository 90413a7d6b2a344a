using FendaDex;
using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// Gives the map camera the map's bounds: the box of MapManager's Bound, which BGManager sizes
    /// from the story packages' background lists (MapManager.Awake must have run first).
    /// </summary>
    public class MapBoundsGenerator : MonoBehaviour, IBoundsGenerator
    {
        public Bounds GetBoundBox()
        {
            return MapManager.Instance.Bound.GetComponent<BoxCollider2D>().bounds;
        }
    }
}
