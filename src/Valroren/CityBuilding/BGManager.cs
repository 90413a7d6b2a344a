/*
 * Builds the city background from the background-piece list of each loaded story DLC at
 * construction time. Each piece's prefab is instantiated at a grid cell derived from its integer
 * position. The Bound object is moved and scaled for each list, so the last list added decides it.
 * Its BoxCollider2D then supplies the overall background bounds.
 */
using FendaDex;
using UnityEngine;

namespace Valroren.CityBuilding
{
    public class BGManager
    {
        public const float BG_ORIGIN_X = -17.95867f;
        public const float BG_ORIGIN_Y = -6.451807f;
        public const float BG_ORIGIN_Z = 0.8699999f;

        public const float BG_OFFSET_X = 10.239998f;
        public const float BG_OFFSET_Y = 10.235903f;

        public GameObject Bound;

        public BGManager(GameObject bound)
        {
            Bound = bound;
            LoadPieces();
        }

        public void AddBGPieceConfig(BGPieceList bgPieceList)
        {
            foreach (var bg in bgPieceList.BGPieces)
            {
                var bgPieceObj = TalriDor.InstanceManager.Instantiate(bg.BGPrefab);
                bgPieceObj.transform.localPosition = CalculateBgPiecePosition(bg);
            }
            RecalculateBounds(bgPieceList);
        }

        private void RecalculateBounds(BGPieceList bgPieceList)
        {
            // Each call overwrites the previous position and scale rather than merging them.
            Bound.transform.localPosition = bgPieceList.BoundPosition;
            Bound.transform.localScale = bgPieceList.BoundLocalScale;
        }

        public Bounds GetBGBounds()
        {
            // Bound must carry a BoxCollider2D for this to return bounds.
            var boxCollider = Bound.GetComponent<BoxCollider2D>();
            return boxCollider.bounds;
        }

        public static Vector3 CalculateBgPiecePosition(BGPiece bgPiece)
        {            
            // Example: PositionX 2 and PositionY 1 give x = -17.95867 + 20.479996 = 2.521326, y =
            // -6.451807 + 10.235903 = 3.784096, and the fixed z 0.8699999.
            return new Vector3(BG_ORIGIN_X + (BG_OFFSET_X * bgPiece.PositionX), BG_ORIGIN_Y + (BG_OFFSET_Y * bgPiece.PositionY), BG_ORIGIN_Z);
        }

        private void LoadPieces()
        {
            var storyPackages = StoryDLCManager.Instance.LoadedDLCs;
            foreach (var package in storyPackages)
            {
                var bgDlcConfig = package.GetBGDlcConfig();
                AddBGPieceConfig(bgDlcConfig);
            }
        }
    }
}
