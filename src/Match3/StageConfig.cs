using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using JsonFx.Serialization;
using Match3.Config;

namespace Match3
{
    /// <summary>
    /// Stage asset holding board tiles, move count, goals and the dynamic balancing settings for
    /// one level.
    /// </summary>
    [CreateAssetMenu()]
    public class StageConfig : ScriptableObject
    {
        public int id;
        public List<TileEntry> gridTiles;
        public List<PieceProbabilityEntry> piecesProbability;
        public int goalPontuation;
        public int numberOfMoves;
        public List<GoalCollectPieceEntry> collectGoals;
        public List<TreasureEntry> collectTreasures;
        public List<TeleportEntry> teleportEntries;
        public DynamicBalancingConfig DynamicBalancing;

        [SerializeField]
        private bool _isHardLevel;
        [SerializeField]
        private string _stageJson;
        [SerializeField]
        private string _uniqueId;

        /// <summary>
        /// Built lazily from gridTiles and cached; it is not rebuilt when gridTiles changes later,
        /// so call RebuildTiles after editing.
        /// </summary>
        private List<TileEntry> _fullGridTiles;

        // the full grid of tiles with all possible positions in case the constructor was called 
        // with just a sparse list of TileEntry items.
        public List<TileEntry> fullGridTiles
        {
            get
            {
                if (_fullGridTiles == null)
                {
                    RebuildTiles();
                }

                return _fullGridTiles;
            }
        }

        public bool IsHardLevel()
        {
            return _isHardLevel;
        }

        public void SetHardLevel(bool value)
        {
            _isHardLevel = value;
        }

        public string GetStageHash()
        {
            return _uniqueId;
        }

        public bool HasDoubleFruit()
        {
            return DynamicBalancing.DoubleFruitEnabled;
        }

        public void SetDoubleFruit(bool value)
        {
            DynamicBalancing.DoubleFruitEnabled = value;
        }

        public void SetMovesThreshold(int value)
        {
            DynamicBalancing.MovesThreshold = value;
        }

        public void SetDelayedMovesThreshold(int value)
        {
            DynamicBalancing.DelayedMovesThreshold = value;
        }

        public void SetMinimumDropProbability(int value)
        {
            DynamicBalancing.MinimumDropProbability = value;
        }

        public bool HasMissingFruit()
        {
            return DynamicBalancing.MissingFruitEnabled;
        }

        public void SetMissingFruit(bool value)
        {
            DynamicBalancing.MissingFruitEnabled = value;
        }

        /// <summary>
        /// Column-major with 9 rows per column, matching the fill order of RebuildTiles; for
        /// example (2, 3) gives 2 * 9 + 3 = 21.
        /// </summary>
        public int GetGridTileIndex(int x, int y)
        {
            return x * Match3Constants.BOARD_HEIGHT + y;
        }

        /// <summary>
        /// Throws for positions outside the 11 by 9 board, since the full grid holds exactly 99
        /// entries.
        /// </summary>
        public TileEntry GetGridTile(int x, int y)
        {
            int index = GetGridTileIndex(x, y);
            return fullGridTiles[index];
        }

        // Return the Minimumbased json for all the content in this stage
        public string GetMinimumJson(bool forceRegenerate = false)
        {
            // The JSON is cached in a serialized field, so edits made after it was first generated
            // are ignored unless forceRegenerate is set.
            if (_stageJson == null || _stageJson == string.Empty || forceRegenerate)
            {
                var settings = new DataWriterSettings(new StageConfigJsonResolver());
                var json = new JsonWriter(settings);
                _stageJson = json.Write(this);
            }
            return _stageJson;
        }

        // Return a unique ID for this specific game level config
        public string GetGameLevelConfigId(bool forceRegenerate = false)
        {
            // The id is the first 8 hex characters of the MD5 of the minimum JSON, so it changes
            // whenever the serialized content changes.
            if (_uniqueId == null || _uniqueId == string.Empty || forceRegenerate)
            {
                // Passing forceRegenerate on also refreshes the cached JSON, so the id is taken
                // from the current content.
                string json = GetMinimumJson(forceRegenerate);
                _uniqueId = HashUtils.GetMD5Hash(json).Substring(0, 8);
            }

            return _uniqueId;
        }

        // rebuild the tiles entry on the stage config, so the stage always have all possible positions filled
        // with the default values if nothing was set previously.
        public void RebuildTiles()
        {
            var tmpGrid = new Dictionary<int, TileEntry>();
            _fullGridTiles = new List<TileEntry>();

            // Load all the current values into a temp dict
            foreach (TileEntry tile in gridTiles)
            {
                int hash = HashUtils.HashPosition(tile.x, tile.y);
                // If two entries share a position, the later one wins.
                tmpGrid[hash] = tile;
            }

            // iterate all possible positions
            for (var x = 0; x < Match3Constants.BOARD_WIDTH; x++)
            {
                for (int y = 0; y < Match3Constants.BOARD_HEIGHT; y++)
                {
                    int hash = HashUtils.HashPosition(x, y);
                    TileEntry tileEntry  = null;

                    // append the default tile  and add the tile into the list of final tiles
                    if (!tmpGrid.ContainsKey(hash))
                    {
                        // Empty positions get a default tile, so lookups never return null.
                        tileEntry = new TileEntry(x, y);
                    }
                    // use the already loaded tile , add the tile into the list of final tiles
                    else
                    {
                        tileEntry = tmpGrid[hash];
                    }

                    _fullGridTiles.Add(tileEntry);
                }
            }
        }

        /// <summary>
        /// The column order here must match ValuesToCSV.
        /// </summary>
        public static string FieldsToCSV()
        {
            return string.Format("gameLevelConfigId, stageName, numberOfMoves, hardLevel, {0}",
                DynamicBalancingConfig.FieldsToCSV());
        }

        public string ValuesToCSV()
        {
          // Uses the cached _uniqueId as it is; it stays empty until GetGameLevelConfigId has run.
          return string.Format("{0}, {1}, {2}, {3}, {4}", _uniqueId, name, numberOfMoves, _isHardLevel,
            DynamicBalancing.ValuesToCSV());
        }
    }
}
