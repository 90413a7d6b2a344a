/*
 * Asset data for one background piece: a prefab and its integer X and Y position.
 */
using UnityEngine;

namespace Valroren.CityBuilding
{
    [CreateAssetMenu(fileName = "BGPiece", menuName = "BackgroundsDLC/BCPiece")]
    public class BGPiece : ScriptableObject
    {
        public GameObject BGPrefab;
        public int PositionX;
        public int PositionY;
    }
}
