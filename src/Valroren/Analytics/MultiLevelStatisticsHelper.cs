/*
 * Counts collected twig, pearl and grass pieces against their goals, so progress can be read as
 * one total. CollectPiece sorts each piece by id. Twig and pearl ids raise their own counters.
 * Grass ids go to the grass helper, which counts only when the piece's cell is already a key in
 * its treasure map.
 */
using Match3;
using UnityEngine;

namespace Valroren.Analytics
{
    public class MultiLevelStatisticsHelper
    {
        private bool enabled = true;

        public MultiLevelStatisticsHelper()
        {
            enabled = true;
            GrassAnalyticsHelper = new GrassAnalyticsHelper();
            TwigGoals = 0;
            TwigCollected = 0;
            PearlGoals = 0;
            PearlCollected = 0;
            GrassAnalyticsHelper = new GrassAnalyticsHelper();
        }

        public GrassAnalyticsHelper GrassAnalyticsHelper;
        public int TwigGoals;
        public int TwigCollected;
        public int PearlGoals;
        public int PearlCollected;

        /// <summary>
        /// Only level-1 twig and pearl ids count as goals here, while CollectPiece also counts
        /// level-2 twigs and level-2 and level-3 pearls.
        /// </summary>
        public static bool IsMultilevelPieceCollectableGoal(int pieceId)
        {
            return pieceId == Match3Constants.TWIG_LVL_1_ID || pieceId == Match3Constants.PEARL_LVL_1_ID;
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>
        /// Sums all three collected counts. For example, 2 twigs, 1 pearl and 3 grass give 6.0,
        /// which can be compared with GetGoal.
        /// </summary>
        public double CalculateCurrentProgression()
        {
            return TwigCollected + PearlCollected + GrassAnalyticsHelper.CollectedGrass;
        }

        public int GetGoal()
        {
            return TwigGoals + PearlGoals + GrassAnalyticsHelper.GrassGoals;
        }

        public void CollectPiece(Piece piece)
        {
            // While disabled, pieces are ignored and not queued, so those collections never reach
            // the totals.
            if (!enabled) return;
            
            switch (piece.id)
            {
                // If the piece is a treasure, then we check if it has grass over it
                case Match3Constants.GRASS_LVL_2_ID:
                case Match3Constants.GRASS_LVL_1_ID:
                    GrassAnalyticsHelper.DestroyGrassOverTreasure(piece);
                    break;
                case Match3Constants.TWIG_LVL_2_ID:
                case Match3Constants.TWIG_LVL_1_ID:
                    TwigCollected++;
                    break;
                case Match3Constants.PEARL_LVL_3_ID:
                case Match3Constants.PEARL_LVL_2_ID:
                case Match3Constants.PEARL_LVL_1_ID:
                    PearlCollected++;
                    break;
            }
        }
    }
}
