/*
 * Singleton that caches one ProgressionConfig per game context. Awake seeds DEFAULT, and any other
 * context is loaded and stored the first time it is asked for. The progressionConfig property
 * resolves through the context controller's current progressionContext on every access, so stage
 * queries follow whichever context is active. Stage index changes are computed against
 * PlayerStatus's 1-based index. The resulting target is then passed to an update strategy chosen
 * by context.
 */
using System.Collections.Generic;
using FendaDex;
using UnityEngine;
using Match3;

/// <summary>
/// Class that holds the current progression config. Registers all difficulty configs
/// and allows users to switch difficulty without impacting the current total unlocked stages
/// by preserving progression through copying.
/// </summary>
public class ProgressionController : TPSingleton<ProgressionController>
{
	#region Constants
	private const string ERR_DUPLICATE_CONTEXT_PROGRESSION = "ProgressionController: trying to add duplicated progressions! Game Context: {0}";
	private const string ERR_INVALID_PROGRESSION_CONFIG = "ProgressionController: invalid (null) progression config! Game Context: {0}";
	private const string ERR_INVALID_GAME_CONTEXT_REMOVAL = "ProgressionController: trying to remove a progression from an invalid game context({0})!";
	private const string ERR_INVALID_CONTEXT_PROGRESSION = "ProgressionController: trying to load a progression from an invalid/inexistent game context({0})!";
	private const string ERR_INVALID_CONTEXT_UPDATE_STAGE = "ProgressionController: trying to get an update strategy from an invalid/inexistent game context({0})!";
	#endregion

	#region Members
	/// <summary>
	/// Keyed by context; entries are filled lazily through GetProgressionConfig.
	/// </summary>
	private Dictionary<Valroren.GameContext, ProgressionConfig> _gameProgressions;
	#endregion

	#region Monobehaviour's Methods
	private void Awake()
	{
		base.Awake();

		// Loads the DEFAULT progression as soon as the object wakes.
		Init();
	}
	#endregion

	// Accessor for current progression
	public ProgressionConfig progressionConfig
	{
		get
		{
			// Read on every access and not stored, so a context switch takes effect on the next
			// call.
			Valroren.GameContext gameContext = Valroren.GameContextController.instance.progressionContext;

			return GetProgressionConfig(gameContext);
		}
	}

	#region Public Utility Methods

	public static StageConfig GetCurrentStageAt(int index)
	{
        return Instance.GetCurrentStageAtInternal(index);
    }

    public static StageConfig GetCurrentStage(out int stageIndex)
    {
        var instance = Instance;
        // Get Original Progression Index
        stageIndex = PlayerStatus.GetCurrentStageIndex();

        // The stored index is 1-based, so stage 1 maps to list element 0.
        return instance.GetCurrentStageAtInternal(stageIndex - 1);
    }
	
	public static void UpdateCurrentStageIndex(int amount)
	{
		Instance.UpdateCurrentStageIndexInternal(amount);
	}

	public static void SetCurrentStageIndex(int newStageIndex)
	{
		Instance.SetCurrentStageInternal(newStageIndex);
	}

	public int GetTotalNumberOfStages()
	{
		return progressionConfig.stages.Count;
	}

	/// <summary>
	/// Can trigger a load if this context has not been used yet.
	/// </summary>
	public int GetTotalNumberOfStages(Valroren.GameContext context)
	{
		ProgressionConfig currentConfig = GetProgressionConfig(context);

		return currentConfig.stages.Count;
	}

	/// <summary>
	/// Comes from PlayerStatus for the given context, not from any config.
	/// </summary>
	public int GetCurrentStageIndex(Valroren.GameContext context)
	{
		return PlayerStatus.GetCurrentStageIndex(context);
	}

	#endregion

	#region Private/Internal Methods

	private StageConfig GetCurrentStageAtInternal(int index)
	{
		// An index outside the list returns null rather than throwing.
		if (index >= 0 && index < progressionConfig.stages.Count)
		{
			return progressionConfig.GetStageAtIndex(index);
		}

		return null;
	}

	private void SetCurrentStageInternal(int index)
	{
		// Make sure the stage index is within the bounds.
		if (index < 1)
		{
			index = 1;
		}
		else if (index > progressionConfig.stages.Count)
		{
			index = progressionConfig.stages.Count;
		}

		// Converted to a relative amount so both public paths share one update route. If the
		// current index is 10 and the target is 563, the difference is +553, and
		// UpdateCurrentStageIndexInternal adds it back to reach 563.
		int stageDifference = index - PlayerStatus.GetCurrentStageIndex();

		UpdateCurrentStageIndexInternal(stageDifference);
	}

	private void UpdateCurrentStageIndexInternal(int stageAmount)
	{
		int currentCurrentStageIndex = PlayerStatus.GetCurrentStageIndex();

		currentCurrentStageIndex += stageAmount;

		Valroren.IProgressionUpdateStage updateStrategy = null;
		Valroren.GameContext gameContext = Valroren.GameContextController.instance.progressionContext;
		// EVENT_PARALLEL_PROGRESSION uses the parallel strategy. DEFAULT and every other context
		// fall through to DefaultUpdateStage, and each strategy receives this controller.
		switch (gameContext)
		{
			case Valroren.GameContext.EVENT_PARALLEL_PROGRESSION:
			{
				updateStrategy = new Valroren.ParallelProgressionUpdateStage(this);
				break;
			}
			case Valroren.GameContext.DEFAULT:
			default:
			{
				updateStrategy = new Valroren.DefaultUpdateStage(this);
				break;
			}
		}
		FenleLix.Assert(updateStrategy != null, string.Format(ERR_INVALID_CONTEXT_UPDATE_STAGE, gameContext));
		

		// Receives the absolute target index, not the difference.
		updateStrategy.UpdateCurrentStage(currentCurrentStageIndex);
	}

	private ProgressionConfig GetProgressionConfig(Valroren.GameContext context)
	{
		ProgressionConfig config;
		// A lookup for an unknown context loads it and stores it, so this getter can add
		// dictionary entries.
		if (!_gameProgressions.TryGetValue(context, out config))
		{
			return AddNewProgression(context);
		}

		return config;
	}

	private ProgressionConfig LoadProgressionConfig(Valroren.GameContext targetContext = Valroren.GameContext.DEFAULT)
	{
		switch (targetContext)
		{
			case Valroren.GameContext.EVENT_PARALLEL_PROGRESSION:
			{
                // Event progressions come from the current parallel event's dlc rather than from
                // Resources.
                return Valroren.SpecialEvents.SpecialEventsManager.Instance.CurrentParallelEventManager.dlc.GetEventProgressionConfig();
			}
			case Valroren.GameContext.DEFAULT:
			default:
			{
				// Loads the ProgressionConfig asset under Configs/Match3/Progression, with the
				// path joined by Utils.MergePath.
				return Resources.Load<ProgressionConfig>(
					Utils.MergePath(Match3Constants.PROGRESSION_CONFIG_RELATIVE_PATH,
									Match3Constants.RELEASE_PROGRESSION_CONFIG)
                );
			}
		}
	}

	private ProgressionConfig AddNewProgression(Valroren.GameContext newGameContext)
	{
		// A duplicate logs an error and returns the cached config instead of loading it again.
		if (_gameProgressions.ContainsKey(newGameContext))
		{
			FenleLix.LogError(string.Format(ERR_DUPLICATE_CONTEXT_PROGRESSION, newGameContext));
			return _gameProgressions[newGameContext];
		}

		ProgressionConfig newConfig = LoadProgressionConfig(newGameContext);
		// Assert only logs an error, and the result is stored either way, so this context is not
		// loaded again on later lookups.
		FenleLix.Assert(newConfig != null, string.Format(ERR_INVALID_PROGRESSION_CONFIG, newGameContext));
		_gameProgressions.Add(newGameContext, newConfig);

		return newConfig;
	}

	private bool RemoveProgression(Valroren.GameContext targetGameContext)
	{
		// An unknown context logs an error and returns false. After a removal, the next lookup
		// loads that context afresh.
		if (!_gameProgressions.ContainsKey(targetGameContext))
		{
			FenleLix.LogError(string.Format(ERR_INVALID_GAME_CONTEXT_REMOVAL, targetGameContext));
			return false;
		}

		return _gameProgressions.Remove(targetGameContext);
	}

	private void Init()
	{
        // The 3 is only the initial capacity; the dictionary grows as needed.
        _gameProgressions = new Dictionary<Valroren.GameContext, ProgressionConfig>(3);

		AddNewProgression(Valroren.GameContext.DEFAULT);
	}
	#endregion
}
