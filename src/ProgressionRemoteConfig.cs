/*
 * Lazily loads per-key stage overrides from the ProgressionRemoteConfig entry into a static
 * instance, retrying on the next access if parsing yields null. Each ProgressionStageConfig pairs
 * a level config ID with a RemoteStageConfig. ValidateStage checks that override's collect goals
 * against a reference stage and returns null when they are usable, or an error message otherwise.
 */
using FendaDex;
using Valroren.Utils;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ProgressionRemoteConfig
{
	public ProgressionRemoteConfig() { }

	private static ProgressionRemoteConfig _instance;
	public Dictionary<string, ProgressionStageConfig> progression;

	public static ProgressionRemoteConfig instance
	{
		get
		{
			if (_instance == null)
			{
				string rawConfig = FendaDex.TalriDor.RemoteConfig.GetValue("ProgressionRemoteConfig");
				_instance = JsonUtils.DeserializeObject<ProgressionRemoteConfig>(rawConfig);
				FenleLix.Assert(_instance != null, "ProgressionRemoteConfig: Default json is invalid!", DebugLayerDefine.ERROR);
			}
			return _instance;
		}
	}

	public class ProgressionStageConfig
	{
		public string gameLevelConfigId;
		public RemoteStageConfig stageConfig;

		public ProgressionStageConfig() { }

		/// <summary>
		/// Requires a reference stage with non-null collectGoals. Checks run in the order count,
		/// membership, positive amount and duplicate, and the first failure is returned. Example:
		/// reference pieces 3 and 7 with overrides {3, 5} and {3, 2} pass the count and the first
		/// entry, then return "duplicated pieceId 3".
		/// </summary>
		public string ValidateStage(Match3.StageConfig referenceStageConfig)
		{
			if (stageConfig == null || stageConfig.collectGoals == null)
				return null; // no custom remote config, skip validation

			// (validate amount of goals)
			if (stageConfig.collectGoals.Count > referenceStageConfig.collectGoals.Count)
				return $"goals amount {stageConfig.collectGoals.Count} ({referenceStageConfig.collectGoals.Count} expected)";

			List<int> refPieceIds = new List<int>();
			foreach (var refPieceIdGoal in referenceStageConfig.collectGoals)
				refPieceIds.Add(refPieceIdGoal.pieceId);

			List<int> addedPieceIds = new List<int>();
			foreach (var pieceIdGoal in stageConfig.collectGoals)
			{
				// (check piece id no dup and is actually an objective)
				if (!refPieceIds.Contains(pieceIdGoal.pieceId))
					return $"pieceId {pieceIdGoal.pieceId} not an objective";
				if (pieceIdGoal.amount <= 0)
					return $"pieceId {pieceIdGoal.pieceId} amount = {pieceIdGoal.amount}";
				if (addedPieceIds.Contains(pieceIdGoal.pieceId))
					return $"duplicated pieceId {pieceIdGoal.pieceId}";
				addedPieceIds.Add(pieceIdGoal.pieceId);
			}

			return null; // looks valid!
		}
	}
}

[System.Serializable]
public class RemoteStageConfig
{
	public int numberOfMoves;
	public List<Match3.GoalCollectPieceEntry> collectGoals;
	public string hardLevel;
	public string MissingFruitEnabled;
	public string DoubleFruitEnabled;
	public string MovesThreshold;
	public string DelayedMovesThreshold;
	public string MinimumDropProbability;
}
