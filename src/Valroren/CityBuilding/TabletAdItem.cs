/*
 * A TabletItem subclass that adds no members of its own.
 */
using UnityEngine;
using CityBuilding;

// NAMESPACE
namespace Valroren.CityBuilding
{
    public class TabletAdItem : TabletItem
    {
        public TabletAdItem()
        {

        }
    }
}
