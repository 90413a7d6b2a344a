/*
 * Asset that groups background pieces and holds a bound's position and local scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valroren.CityBuilding
{
    [CreateAssetMenu(fileName = "BGPieceList", menuName = "BackgroundsDLC/BCPieceList")]
    public class BGPieceList : ScriptableObject
    {
        public List<BGPiece> BGPieces;
        public Vector2 BoundPosition;
        public Vector2 BoundLocalScale;
    }
}
