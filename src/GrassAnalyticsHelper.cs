using System.Collections.Generic;
using Match3;
using System.Linq;

/// <summary>
/// Grass is counted only at positions already present in TreasureGrass; entries must be added there
/// before pieces are destroyed.
/// </summary>
public class GrassAnalyticsHelper
{
    // Saves all piece that are two grass on the top, where GridPosition is the position of the piece and Int32 is the amount of grass on it
    public Dictionary<GridPosition, int> TreasureGrass;
    // Goals for the level analytics
    public int GrassGoals;
    // Grass collected
    public int CollectedGrass;

    private GridPosition gridPosition;

    public GrassAnalyticsHelper()
    {
        TreasureGrass = new Dictionary<GridPosition, int>();
        GrassGoals = 0;
        CollectedGrass = 0;
        // One position instance is reused for every lookup, so nothing should keep a reference to
        // it.
        gridPosition = new GridPosition(0, 0);
    }

    public void DestroyGrassOverTreasure(Piece piece)
    {
        gridPosition.x = piece.x;
        gridPosition.y = piece.y;
        // Both this id check and the caller's switch must list the same ids, or grass is never
        // counted.
        if (TreasureGrass.Keys.Contains(gridPosition) && (piece.id == Match3Constants.GRASS_LVL_2_ID || piece.id == Match3Constants.GRASS_LVL_1_ID))
        {

            TreasureGrass[gridPosition]--;
            CollectedGrass++;
        }
       
    }
}
