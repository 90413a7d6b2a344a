/*
 * Lists a Match3 progression's stages and lets remote config replace any of them. GetStageAtIndex
 * first asks remote config, keyed by one-based position, which local stage to use and how to
 * adjust it. It falls back to the asset's own list when remote config has no entry or the entry
 * fails. Problems are reported through a remote-config-issue analytics event instead of being
 * thrown. The local stage assets and the remote config are each fetched on first use and cached.
 */
using System.Collections.Generic;
using Valroren;
using Valroren.RemoteConfig;
using UnityEngine;

namespace Match3
{
    [CreateAssetMenu]
    public class ProgressionConfig : ScriptableObject
  {
    [Tooltip("Folder name used to autopopulate this list. Keep it empty to avoid this.")]
    public string targetFolder;

    /// <summary>
    /// The fallback stages, read with a zero-based index.
    /// </summary>
    public List<StageConfig> stages;

    /// <summary>
    /// Caches every StageConfig under Resources Configs/Match3/Stages. It is loaded on the first
    /// remote lookup and reused afterwards.
    /// </summary>
    private Object[] _internalLocalStages;

    protected virtual Object[] _allLocalStages
    {
        get
        {
            if (_internalLocalStages == null)
            {
                _internalLocalStages = Resources.LoadAll("Configs/Match3/Stages/", typeof(StageConfig));
            }

            return _internalLocalStages;
        }
    }


        private ProgressionRemoteConfig _internalProgressionRemoteConfig;

        /// <summary>
        /// Keeps asking for the singleton while it is null, so a config that becomes available
        /// later is still picked up.
        /// </summary>
        protected virtual ProgressionRemoteConfig _progressionRemoteConfig
        {
            get
            {
                if (_internalProgressionRemoteConfig == null) {
                    _internalProgressionRemoteConfig = ProgressionRemoteConfig.instance;
                }

                return _internalProgressionRemoteConfig;
            }
        }

        /// <summary>
        /// The index is zero-based. An index outside stages throws from the List indexer when
        /// remote config supplies no stage for it.
        /// </summary>
        public StageConfig GetStageAtIndex(int index)
        {
            StageConfig remoteConfigStage = GetStageDefinedByRemoteConfig(index);

            if (remoteConfigStage != null)
            {
                return remoteConfigStage;
            }
            
            return stages[index];
        }

        private StageConfig GetStageDefinedByRemoteConfig(int index)
        {
            // Remote keys are one-based strings, so index 0 looks up "1".
            string remoteStageInQuestion = (index + 1).ToString();

            // A missing config, dictionary or entry returns null silently, and the local list is
            // used.
            if (_progressionRemoteConfig == null ||
                _progressionRemoteConfig.progression == null ||
                !_progressionRemoteConfig.progression.ContainsKey(remoteStageInQuestion))
            {
                return null;
            }

            ProgressionRemoteConfig.ProgressionStageConfig progressionStageConfig = _progressionRemoteConfig.progression[remoteStageInQuestion];

            // Linear search. The first local stage whose game level config id matches is used.
            foreach (StageConfig stage in _allLocalStages)
            {
                if (stage.GetGameLevelConfigId() == progressionStageConfig.gameLevelConfigId)
                {
                    // ValidateStage returns null when the stage is acceptable, otherwise a message
                    // that is reported before falling back.
                    string validationError = progressionStageConfig.ValidateStage(stage);

                    if (validationError != null)
                    {
                        SendRemoteConfigIssueAnalytics($"ProgressionRemoteConfig (position {remoteStageInQuestion}): {validationError}");
                        return null;
                    }

                    // Instantiate makes a copy, so the overrides below change the copy and not the
                    // asset loaded from Resources.
                    StageConfig stageToSend = Instantiate(stage);

                    bool stageConfigChanged = false;

                    if (progressionStageConfig.stageConfig != null)
                    {
                        RemoteStageConfig stageOverrides = progressionStageConfig.stageConfig;

                        // Only a positive move count overrides. Zero or below keeps the local
                        // value.
                        if (stageOverrides.numberOfMoves > 0 && stageToSend.numberOfMoves != stageOverrides.numberOfMoves)
                        {
                            stageToSend.numberOfMoves = stageOverrides.numberOfMoves;
                            stageConfigChanged = true;
                        }
                        
                        if (stageOverrides.MovesThreshold != null)
                        {
                            // Threshold overrides arrive as strings. For example, "12" sets 12,
                            // while text that does not parse as an int is skipped with no report.
                            if (int.TryParse(stageOverrides.MovesThreshold, out int value))
                            {
                                if (value != stageToSend.DynamicBalancing.MovesThreshold)
                                {
                                    stageToSend.DynamicBalancing.MovesThreshold = value;
                                    stageConfigChanged = true;
                                }
                            }
                        }

                        if (stageOverrides.DelayedMovesThreshold != null)
                        {
                            if (int.TryParse(stageOverrides.DelayedMovesThreshold, out int value))
                            {
                                if (value != stageToSend.DynamicBalancing.DelayedMovesThreshold)
                                {
                                    stageToSend.DynamicBalancing.DelayedMovesThreshold = value;
                                    stageConfigChanged = true;
                                }
                            }
                        }

                        if (stageOverrides.MinimumDropProbability != null)
                        {
                            if (int.TryParse(stageOverrides.MinimumDropProbability, out int value))
                            {
                                if (value != stageToSend.DynamicBalancing.MinimumDropProbability)
                                {
                                    stageToSend.DynamicBalancing.MinimumDropProbability = value;
                                    stageConfigChanged = true;
                                }
                            }
                        }

                        if (stageOverrides.DoubleFruitEnabled != null)
                        {
                            // Booleans are read with StringUtils.ToBool. A change is applied and
                            // flagged only when it differs from the copy's current setting.
                            if (StringUtils.ToBool(stageOverrides.DoubleFruitEnabled))
                            {
                                if (!stageToSend.DynamicBalancing.DoubleFruitEnabled)
                                {
                                    stageToSend.SetDoubleFruit(true);
                                    stageConfigChanged = true;
                                }
                            }
                            else if (!StringUtils.ToBool(stageOverrides.DoubleFruitEnabled) &&
                                stageToSend.DynamicBalancing.DoubleFruitEnabled)
                            {
                                stageToSend.SetDoubleFruit(false);
                                stageConfigChanged = true;
                            }
                        }

                        if (stageOverrides.MissingFruitEnabled != null)
                        {
                            if (StringUtils.ToBool(stageOverrides.MissingFruitEnabled))
                            {
                                if (!stageToSend.DynamicBalancing.MissingFruitEnabled)
                                {
                                    stageToSend.SetMissingFruit(true);
                                    stageConfigChanged = true;
                                }
                            }
                            else if (!StringUtils.ToBool(stageOverrides.MissingFruitEnabled) &&
                                stageToSend.DynamicBalancing.MissingFruitEnabled)
                            {
                                stageToSend.SetMissingFruit(false);
                                stageConfigChanged = true;
                            }
                        }

                        if (stageOverrides.hardLevel != null)
                        {
                            if (StringUtils.ToBool(stageOverrides.hardLevel))
                            {
                                if (!stageToSend.IsHardLevel())
                                {
                                    stageToSend.SetHardLevel(true);
                                    stageConfigChanged = true;
                                }
                            }
                            else if (!StringUtils.ToBool(stageOverrides.hardLevel))
                            {
                                if (stageToSend.IsHardLevel())
                                {
                                    stageToSend.SetHardLevel(false);
                                    stageConfigChanged = true;
                                }
                            }
                            else
                            {
                                string issue = $"ProgressionRemoteConfig (position {remoteStageInQuestion}): ";
                                issue += $"invalid hardLevel parameter '{stageOverrides.hardLevel}'";
                                SendRemoteConfigIssueAnalytics(issue);
                            }
                        }

                        if (stageOverrides.collectGoals != null)
                        {
                            // Each remote goal updates the amount of the first local goal with the
                            // same pieceId. Remote pieces with no local match are ignored. A match
                            // marks the stage changed even if the amount is the same.
                            foreach (GoalCollectPieceEntry remotePieceEntry in stageOverrides.collectGoals)
                            {
                                foreach (GoalCollectPieceEntry pieceEntry in stageToSend.collectGoals)
                                {
                                    if (pieceEntry.pieceId == remotePieceEntry.pieceId)
                                    {
                                        pieceEntry.amount = remotePieceEntry.amount;
                                        stageConfigChanged = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (stageConfigChanged)
                    {
                        stageToSend.GetGameLevelConfigId(true);
                    }

                    return stageToSend;
                }
            }

            // Reached when no local stage has the remote id. The issue is reported and null makes
            // the caller use the local list.
            SendRemoteConfigIssueAnalytics(
                $"ProgressionRemoteConfig (position {remoteStageInQuestion}): game_level_config_id '{progressionStageConfig.gameLevelConfigId}' not found");

            return null;
        }

        private void SendRemoteConfigIssueAnalytics(string issue)
        {
            Valroren.Analytics.RemoteConfigIssueEvent remoteConfigIssueEvent = new Valroren.Analytics.RemoteConfigIssueEvent(issue);
            remoteConfigIssueEvent.Submit();
        }
  }
}
