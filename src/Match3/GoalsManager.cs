using System.Collections.Generic;
using UnityEngine;
using Valroren.Analytics;

namespace Match3
{
    /// <summary>
    /// The goals of the level being played: for each goal piece the amount the stage asks for and
    /// the amount collected so far. A scene singleton (TPSingleton creates it on first use).
    /// </summary>
    public class GoalsManager : TPSingleton<GoalsManager>
    {
        private readonly List<GoalCollectPieceEntry> _goals = new List<GoalCollectPieceEntry>();

        private readonly Dictionary<int, int> _collected = new Dictionary<int, int>();

        public IList<GoalCollectPieceEntry> Goals
        {
            get
            {
                return _goals.AsReadOnly();
            }
        }

        /// <summary>
        /// Takes the stage's collect goals; a stage without goals is never completed by pieces.
        /// </summary>
        public void SetGoals(StageConfig stage)
        {
            _goals.Clear();
            _collected.Clear();
            if (stage != null && stage.collectGoals != null)
            {
                _goals.AddRange(stage.collectGoals);
            }
        }

        public void CollectPiece(int pieceId, int amount = 1)
        {
            int collected;
            _collected.TryGetValue(pieceId, out collected);
            _collected[pieceId] = collected + amount;
        }

        public int GetCollected(int pieceId)
        {
            int collected;
            _collected.TryGetValue(pieceId, out collected);
            return collected;
        }

        public int GetRemaining(int pieceId)
        {
            int remaining = 0;
            foreach (GoalCollectPieceEntry goal in _goals)
            {
                if (goal.pieceId == pieceId)
                {
                    remaining += goal.amount;
                }
            }

            return Mathf.Max(0, remaining - GetCollected(pieceId));
        }

        public bool AreGoalsCompleted()
        {
            if (_goals.Count == 0)
            {
                return false;
            }

            foreach (GoalCollectPieceEntry goal in _goals)
            {
                if (GetRemaining(goal.pieceId) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One game_level_goal event per goal of the level, with the amount collected.
        /// </summary>
        public void LogGoalsAnalytics()
        {
            StageConfig stage = Match3Controller.instance != null ? Match3Controller.instance.stageConfig : null;
            string configId = stage != null ? stage.GetGameLevelConfigId(false) : string.Empty;
            int stageIndex = PlayerStatus.GetCurrentStageIndex();
            foreach (GoalCollectPieceEntry goal in _goals)
            {
                new GoalProgressEvent(stageIndex, configId, goal.pieceId, goal.amount, GetCollected(goal.pieceId)).Submit();
            }
        }
    }
}
