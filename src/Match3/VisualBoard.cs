using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The board's visual grid: for each of the 11 by 9 cells one object per layer (0 the tile,
    /// 1 the piece, 2 what covers it), placed at GetPiecePosition under this object. Built in
    /// Start from the level's stage (Match3Controller.stageConfig), so a stage set in Awake is
    /// shown. A scene object, published through Instance.
    /// </summary>
    public class VisualBoard : MonoBehaviour
    {
        public const int COLUMNS = 11;
        public const int ROWS = 9;
        public const int LAYERS = 3;

        public static VisualBoard Instance { get; private set; }

        public float cellSize = 1f;

        /// <summary>
        /// Depth between two layers; a higher layer is drawn nearer the camera.
        /// </summary>
        public float layerDepth = 0.1f;

        private readonly Dictionary<int, Transform> _pieces = new Dictionary<int, Transform>();

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            Build();
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Rebuilds every cell of the stage's full grid.
        /// </summary>
        public void Build()
        {
            foreach (Transform piece in _pieces.Values)
            {
                if (piece != null)
                {
                    Destroy(piece.gameObject);
                }
            }

            _pieces.Clear();
            StageConfig stage = Match3Controller.instance != null ? Match3Controller.instance.stageConfig : null;
            if (stage == null)
            {
                return;
            }

            foreach (TileEntry tile in stage.fullGridTiles)
            {
                for (int layer = 0; layer < LAYERS; layer++)
                {
                    var piece = new GameObject(string.Format("Piece_{0}_{1}_{2}", tile.x, tile.y, layer));
                    piece.transform.SetParent(transform, false);
                    piece.transform.position = GetPiecePosition(tile.x, tile.y, layer);
                    _pieces[Key(tile.x, tile.y, layer)] = piece.transform;
                }
            }
        }

        /// <summary>
        /// The object at a cell and layer, or null outside the board.
        /// </summary>
        public Component GetVisualPiece(int x, int y, int layer)
        {
            Transform piece;
            _pieces.TryGetValue(Key(x, y, layer), out piece);
            return piece;
        }

        /// <summary>
        /// The world position of a cell and layer: the board is centred on this object, column x
        /// to the right, row y upwards.
        /// </summary>
        public Vector3 GetPiecePosition(int x, int y, int layer)
        {
            Vector3 origin = transform.position;
            return new Vector3(
                origin.x + (x - (COLUMNS - 1) * 0.5f) * cellSize,
                origin.y + (y - (ROWS - 1) * 0.5f) * cellSize,
                origin.z - layer * layerDepth);
        }

        private static int Key(int x, int y, int layer)
        {
            return (layer * COLUMNS + x) * ROWS + y;
        }
    }
}
