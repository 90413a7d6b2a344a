/*
 * Keeps the player's persistent game state: lives, SC and shell balances, booster counts and lock
 * flags, current stage, story and mission progress, name, settings and saved dates. Balances and
 * booster counts are read and written through TalriDor.Credits, while flags, strings and the
 * default stage index go to PlayerPrefs. Setters that have a static event raise it after the
 * write, so listeners can read the new value. Stage reads and writes are routed by
 * GameContextController's progression context. On Awake the singleton instance survives scene
 * loads, builds a new BoosterInfo and unlocks boosters the player has reached; it also stamps the
 * pause time when the app pauses or quits.
 */
using System;
using Valroren;
using Valroren.Analytics;
using Valroren.RemoteConfig;
using Valroren.Utils;
using FendaDex;
using UnityEngine;
using I2.Loc;
using Valroren.SpecialEvents;

namespace Match3
{
	/// <summary>
	/// Static members do the storage work; the instance adds in-memory match flags, the lazily
	/// computed last-stage cap and the Unity lifecycle hooks.
	/// </summary>
	public class PlayerStatus : TPSingleton<PlayerStatus>
	{
		
		/// <summary>
		/// Replaced with a new BoosterInfo in Init, so any value assigned before Awake is lost.
		/// </summary>
		public BoosterInfo playerBoosters;

		public BoosterInfo.PreGameBoosters rewardedBooster;

		public const string STAGE_INDEX_KEY = "stageIndex";

		public const string JUST_PRONOUN_LOCALE_KEY = "input_name_title_3";

		public const string CURRENT_CHAPTER_KEY = "currentChapter";

		public const string CURRENT_DAY_KEY = "currentDay";

		public const string ACTIVE_MISSIONS_KEY = "activeMissions";

		public const string DEFAULT_MISSION_VALUE = "";

		public const string COMPLETED_MISSIONS_KEY = "completedMissions";

		public const string TOTAL_COMPLETED_MISSIONS_KEY = "completedMissionsTotal";

		public const string COMPLETED_NARRATIVES_KEY = "completedNarratives";
		
		public const string PLAYER_LIVES_KEY = "playerLives";

		public const string PLAYER_SC_KEY = "playerSC";
		
		public const string PLAYER_SHELLS_KEY = "playerShells";

		/// <summary>
		/// wonMatch3Stage stores the flag as the integer 1 or 0, because PlayerPrefs has no boolean
		/// type.
		/// </summary>
		private const int wonLastMatch3True = 1;

		private const int wonLastMatch3False = 0;

		public const string PLAYER_WON_MATCH3_KEY = "wonLastMatch3";

		public const string NUMBER_OF_TIMES_ON_LEVEL_KEY = "numberOfTimesOnActualLevel";
		
		public const string PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY = "hasLifeToBeCollected";

		public const string NOTIFICATION_SETTINGS_KEY = "localNotificationSettings";

		public const string MUTE_SETTINGS_KEY = "muteSettings";
		
		public const string END_OF_MATCH3_KEY = "endOfMatch3";
		
		public const string END_OF_STORY_KEY = "endOfStory";

		public const string LAST_MATCH3_STAGE = "lastStageOfMatch3";

		/// <summary>
		/// Indicates if the HUD elements have been unlocked for the player
		/// </summary>
		public const string UNLOCKED_HUD_KEY = "enabledHUDelementsKey";

		/// <summary>
		/// Stores when the last application enter in background state
		/// </summary>
		public const string LAST_APPLICATION_PAUSE_DATE_KEY = "lastApplicationPauseDate";

		/// <summary>
		/// Stores the date where the player perform the login with facebook Provider
		/// </summary>
		public const string FIRST_FACEBOOK_LOGIN_KEY = "firstFacebookLoginKey";

		/// <summary>
		/// Stores when the application ask to the player for inviting to facebook friends 
		/// </summary>
		public const string LAST_FACEBOOK_INVITE_FRIENDS_DATE_KEY = "lastFacebookInviteFriends";

		/// <summary>
		/// stores the list of facebook (facebookId) that the player had clicked the send lives button
		/// </summary>
		public const string LAST_FACEBOOK_ASKED_FOR_LIVES_FRIENDS = "lastFacebookAskedForLivesFriend";

		public const string IN_GAME_BOOSTER_PREFIX_KEY = "inGameBooster_";

		public const string PRE_GAME_BOOSTER_PREFIX_KEY = "preGameBooster_";

		public const string PRE_GAME_BOOSTER_LOCKED_PREFIX_KEY = "preGameBoosterLocked";

		public const string IN_GAME_BOOSTER_LOCKED_PREFIX_KEY = "inGameBoosterLocked";
		
		public static event Action SCChanged;

		/// <summary>
		/// Held only in memory and not saved, unlike wonMatch3Stage, which is written to
		/// PlayerPrefs.
		/// </summary>
		private bool _lostAllLives;

		private bool _lostMatch3Stage;

		private StoryConfig _storyConfig;

		/// <summary>
		/// -1 means the cap has not been computed yet; the lastStageOfMatch3Progression getter
		/// fills it on first read.
		/// </summary>
		private int _lastStage = -1;

		/// <summary>
		/// -1 means no lost stage is recorded; ClearMostRecentLostStage and
		/// IsMostRecentLostStageValid both rely on this value.
		/// </summary>
		private int _mostRecentLostStage = -1;

		private const string PLAYER_UNLOCKED_GAME_BOOSTER_LOCATION = "kPlayerUnlocked";

		private const string CurrentSC = "current_sc";

		public int lastStageOfMatch3Progression
		{
			get
			{
				// The remote value is capped by the built-in last stage and then cached for the
				// rest of the instance's life. For example, if remote config gives 120 and
				// Match3Constants.LAST_STAGE is 100, the getter returns 100. Later remote-config
				// changes are not picked up.
				if (_lastStage == -1)
				{
					_lastStage = Math.Min(
						ValrorenEconomyRemoteConfig.GetMatch3RemoteConfig().lastStageOfMatch3,
						Match3Constants.LAST_STAGE
					);
				}

				return _lastStage;
			}
		}

		public bool wonMatch3Stage
		{
			get
			{
				// The default is 0, so the getter reads false until something has set the flag.
				return PlayerPrefs.GetInt(PLAYER_WON_MATCH3_KEY, wonLastMatch3False) == wonLastMatch3True;
			}
			set
			{
				if (value)
				{
					PlayerPrefs.SetInt(PLAYER_WON_MATCH3_KEY, wonLastMatch3True);
				}
				else
				{
					PlayerPrefs.SetInt(PLAYER_WON_MATCH3_KEY, wonLastMatch3False);
				}
			}
		}

		public bool lostMatch3Stage
		{
			get
			{
				return _lostMatch3Stage;
			}
			set
			{
				_lostMatch3Stage = value;
			}
		}

		public int mostRecentLostStage
		{
			get
			{
				return _mostRecentLostStage;
			}
			set
			{
				_mostRecentLostStage = value;
			}
		}

		public void ClearMostRecentLostStage()
		{
			_mostRecentLostStage = -1;
		}

		public bool IsMostRecentLostStageValid()
		{
			return _mostRecentLostStage != -1;
		}

		public const int MAX_SC = 999999;

		public const int MAX_SHELLS = 9999;

		private const int START_SHELLS = 0;

		public const int MAX_LIVES = 5;

		private const int START_LIVES = 5;
		
		private const string INITIAL_CREDITS_SOURCE_KEY = "kInitial";

		public static void ResetGame(string source)
		{
			// Only lives and the stage are reset. SC, shells, boosters and other PlayerPrefs keys
			// keep their values.
			SetCurrentLives(START_LIVES, source);
			ProgressionController.SetCurrentStageIndex(1);
		}

		public static event Action<int> currentLivesChanged;

		public static void SetCurrentLives(int lives, string source)
		{
			TalriDor.Credits.SetCredits(PlayerStatus.PLAYER_LIVES_KEY, lives, source);
			// Listeners receive the absolute new lives count, not a delta.
			if (currentLivesChanged != null)
			{
				currentLivesChanged(lives);
			}
		}

		public static int GetCurrentLives()
		{
			return (int)TalriDor.Credits.GetCreditValue(PlayerStatus.PLAYER_LIVES_KEY);
		}

		public static void RegisterLifeToBeConsumed()
		{
			PlayerPrefs.SetInt(PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 1);
		}

		public static void ConsumeLifeByGameLose()
		{
			// The stored value is the number of lives still pending. RegisterLifeToBeConsumed sets
			// it to 1, and a win clears it.
			int LIFE_TO_CONSUME = PlayerPrefs.GetInt(PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0);
			if (LIFE_TO_CONSUME != 0)
			{
				// The pending count is negated into a decrease, and the flag is cleared
				// afterwards. A second call therefore finds 0 and takes no further life.
				LivesManager.instance.IncreaseLives(-1 * LIFE_TO_CONSUME, "kGameLose");
				PlayerPrefs.SetInt(PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0);
			}
		}

		public static void LiberateLifeByGameWin()
		{
			// Clearing the pending flag means a later ConsumeLifeByGameLose does nothing until
			// another life is registered.
			PlayerPrefs.SetInt(PLAYER_HAS_LIVES_TO_BE_CONSUMED_KEY, 0);
		}

		public bool LostAllLives
		{
			get
			{
				return _lostAllLives;
			}
			set
			{
				_lostAllLives = value;
			}
		}

		public static int GetNumberOfTimesOnActualLevel()
		{
			return PlayerPrefs.GetInt(NUMBER_OF_TIMES_ON_LEVEL_KEY, 0);
		}

		public static event Action<int> currentNumberOfTimesChanged;

		public static void IncrementNumberOfTimesOnActualLevel()
		{
			int currentValue = GetNumberOfTimesOnActualLevel();
			// The counter is persisted, so it survives restarts. Resetting it is left to
			// ResetNumberOfTimesOnActualLevel.
			PlayerPrefs.SetInt(NUMBER_OF_TIMES_ON_LEVEL_KEY, currentValue + 1);

			if (currentNumberOfTimesChanged != null)
			{
				// Listeners receive a delta of +1, not the new total.
				currentNumberOfTimesChanged(1);
			}
		}

		public static void ResetNumberOfTimesOnActualLevel()
		{
			int currentValue = GetNumberOfTimesOnActualLevel();
			// The old value is read before zeroing, so the event can report the change.
			PlayerPrefs.SetInt(NUMBER_OF_TIMES_ON_LEVEL_KEY, 0);

			if (currentNumberOfTimesChanged != null)
			{
				// The event sends the negative of the old count. For example, a count of 4 sends
				// -4, so listeners that add up deltas return to zero.
				currentNumberOfTimesChanged(-1 * currentValue);
			}
		}

		public static int IncrementSC(int amount, string source)
		{
			var currentSCValue = GetCurrentSC();
			var newSCValue = currentSCValue + amount;
			// The balance is clamped at zero but has no upper limit here. For example, a current
			// balance of 30 with an amount of -50 gives -20, which is clamped to 0, and the method
			// returns 0.
			newSCValue = newSCValue <= 0 ? 0 : newSCValue;

			TalriDor.Credits.SetCredits(PlayerStatus.PLAYER_SC_KEY, newSCValue, source);

			// This also pushes the new balance to the user property before any SCChanged handlers
			// run.
			NotifySCChanges();

			return newSCValue;
		}

		public static void DecrementSC(int amount, string source)
		{
			// The sign of amount is ignored, so both 10 and -10 remove 10. Going below zero is
			// clamped by IncrementSC.
			IncrementSC(-Math.Abs(amount), source);
		}

		public static void SetCurrentSC(int sc, string source)
		{
			// Unlike IncrementSC, the value is stored as given, with no clamping.
			TalriDor.Credits.SetCredits(PlayerStatus.PLAYER_SC_KEY, sc, source);
			NotifySCChanges();
		}

		public static int GetCurrentSC()
		{
			return (int)TalriDor.Credits.GetCreditValue(PlayerStatus.PLAYER_SC_KEY);
		}

		public static event Action currentShellsChanged;

		public static void SetCurrentShells(int shells, string source)
		{
			// Listeners get no value and must read it back with GetCurrentShells.
			TalriDor.Credits.SetCredits(PLAYER_SHELLS_KEY, shells, source);
			if (currentShellsChanged != null)
			{
				currentShellsChanged();
			}
		}

		public static int GetCurrentShells()
		{
			return (int)TalriDor.Credits.GetCreditValue(PLAYER_SHELLS_KEY);
		}

		/// <summary>
		/// Raises SCChanged only when the changed credit name equals the SC key; changes to any
		/// other credit are ignored.
		/// </summary>
		private void OnCreditsChanged(string name, float quantity)
		{
			var preventType = PlayerStatus.PLAYER_SC_KEY;
			if (name.Equals(preventType))
			{
				if (SCChanged != null)
				{
					SCChanged();
				}
			}
	
		}

		private static void UpdateCurrentStageStrategy(int newCurrentStage)
		{
			var currentContext = GameContextController.instance.progressionContext;
			UpdateCurrentStageStrategy(currentContext, newCurrentStage);
		}

		private static void UpdateCurrentStageStrategy(GameContext selectedContext, int newCurrentStage)
		{
			// The parallel-progression event context uses its own store, so the default stage
			// index stays untouched while an event is running.
			switch (selectedContext)
			{
				case GameContext.EVENT_PARALLEL_PROGRESSION:
					ParallelProgressionPersistence.UpdateCurrentStage(newCurrentStage);
					break;
				case GameContext.DEFAULT:
				// Any context that is not listed falls back to the default PlayerPrefs key.
				default:
					PlayerPrefs.SetInt(PlayerStatus.STAGE_INDEX_KEY, newCurrentStage);
					break;
			}
		}

		public static event Action<int> currentStageChanged;

		public static void UpdateCurrentStage(int newCurrentStage)
		{
			// The write happens before the event, so handlers that read the current stage see the
			// new value.
			UpdateCurrentStageStrategy(newCurrentStage);

			if (currentStageChanged != null)
			{
				currentStageChanged(newCurrentStage);
			}
		}

		private static int GetCurrentStageStrategy()
		{
			var currentContext = GameContextController.instance.progressionContext;
			return GetCurrentStageStrategy(currentContext);
		}

		private static int GetCurrentStageStrategy(GameContext selectedContext)
		{
			switch (selectedContext)
			{
				case GameContext.EVENT_PARALLEL_PROGRESSION:
					return ParallelProgressionPersistence.GetCurrentStage();
				case GameContext.DEFAULT:
				default:
					// With no saved value the player starts at stage 1.
					return PlayerPrefs.GetInt(PlayerStatus.STAGE_INDEX_KEY, 1); //NOTE: 1st stage for this new form is 1;
			}			
		}

		public static int GetCurrentStageIndex(GameContext context)
		{
			// Takes the context explicitly, so callers can read another context's stage without
			// switching the active one.
			return GetCurrentStageStrategy(context);
		}

		public static int GetCurrentStageIndex()
		{
			return GetCurrentStageStrategy();
		}

		/// <summary>
		/// This reads the PlayerPrefs stage even while a parallel-progression event is active.
		/// </summary>
		public static int GetDefaultContextStageIndex()
		{
			//NOTE: do not remove, needs this specific strategy above all!
			return GetCurrentStageStrategy(GameContext.DEFAULT);
		}

		public static void SetPlayerFinishedMatch3(bool value)
		{
			// This writes a flag that GetPlayerFinishedMatch3 does not read.
			PlayerPrefs.SetInt(END_OF_MATCH3_KEY, value ? 1 : 0);
		}

		public static bool GetPlayerFinishedMatch3()
		{
			// The stage is compared in the active context. For example, with a cap of 100, stage
			// 101 returns true and stage 100 returns false.
			return GetCurrentStageIndex() > PlayerStatus.Instance.lastStageOfMatch3Progression;
		}

		public static event Action preGameBoosterChanged;
		public static event Action inGameBoosterChanged;

		public static void UpdatePreGameBooster(BoosterInfo.PreGameBoosters booster, int amount, string source)
		{
			// The new total is current plus amount. If it is below zero, the setter rejects it and
			// the count stays the same.
			var currentBoosterAmount = GetPreGameBoosterAmount(booster);
			SetPreGameBoosterAmount(booster, currentBoosterAmount + amount, source);
		}

		public static int GetPreGameBoosterAmount(BoosterInfo.PreGameBoosters booster)
		{
			string boosterStatusKey;
			// A booster with no credit type counts as 0.
			if (BoosterUtils.TryGetPreGameBoosterCreditType(booster, out boosterStatusKey))
			{
				return (int)TalriDor.Credits.GetCreditValue(boosterStatusKey);
			}

			return 0;
		}

		public static void UpdateInGameBooster(BoosterInfo.InGameBoosters booster, int amount, string source)
		{
			var currentBoosterAmount = GetInGameBoosterAmount(booster);
			SetInGameBoosterAmount(booster, currentBoosterAmount + amount, source);
		}

		public static void SetInGameBoosterAmount(BoosterInfo.InGameBoosters booster, int amount, string source)
		{
			string boosterStatusKey;

			// For example, holding 2 and calling UpdateInGameBooster with -3 gives -1. The call
			// logs a warning, writes nothing and raises no event.
			if (amount < 0)
			{
				FenleLix.LogWarning("[PlayerStatus] Cant set in game booster to less than 0!");
				return;
			}

			// A booster with no credit type is skipped silently, with no warning and no event.
			if (!BoosterUtils.TryGetInGameBoosterCreditType(booster, out boosterStatusKey))
			{
				return;
			}

			TalriDor.Credits.SetCredits(boosterStatusKey, amount, source);

			// The event fires only after a successful write.
			if (inGameBoosterChanged != null)
			{
				inGameBoosterChanged();
			}
		}

		public static void SetPreGameBoosterAmount(BoosterInfo.PreGameBoosters booster, int amount, string source)
		{
			string boosterStatusKey;

			if (amount < 0)
			{
				FenleLix.LogWarning("[PlayerStatus] Cant set pre game booster to less than 0!");
				return;
			}

			if (!BoosterUtils.TryGetPreGameBoosterCreditType(booster, out boosterStatusKey))
			{
				return;
			}


			TalriDor.Credits.SetCredits(boosterStatusKey, amount, source);

			if (preGameBoosterChanged != null)
			{
				preGameBoosterChanged();
			}
		}

		public static int GetInGameBoosterAmount(BoosterInfo.InGameBoosters booster)
		{
			string boosterStatusKey;

			if (!BoosterUtils.TryGetInGameBoosterCreditType(booster, out boosterStatusKey))
			{
				return 0;
			}

			return (int)TalriDor.Credits.GetCreditValue(boosterStatusKey);
		}

		public static bool IsBoosterLocked(BoosterInfo.PreGameBoosters booster)
		{
			// The key is the prefix followed by the enum name, such as preGameBoosterLocked plus
			// MORE_MOVES.
			var playerPrefsKey = PRE_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			var value = PlayerPrefs.GetInt(playerPrefsKey, 0);
			// A stored 0 or a missing key means locked, so every booster starts locked; only 1
			// unlocks it.
			return value == 0;
		}

		public static bool IsBoosterLocked(BoosterInfo.InGameBoosters booster)
		{
			var playerPrefsKey = IN_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			var value = PlayerPrefs.GetInt(playerPrefsKey, 0);
			return value == 0;
		}

		public static void UnlockBooster(BoosterInfo.InGameBoosters booster)
		{
			var playerPrefsKey = IN_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			// The check makes the call idempotent, so an unlocked booster is not written again.
			if (IsBoosterLocked(booster))
			{
				PlayerPrefs.SetInt(playerPrefsKey, 1);
			}
		}

		public static void UnlockBooster(BoosterInfo.PreGameBoosters booster)
		{
			var playerPrefsKey = PRE_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			if (IsBoosterLocked(booster))
			{
				// The unlock flag is written before the grant. A second unlock call sees the
				// booster already unlocked and skips the grant, so the 3 boosters are given once.
				PlayerPrefs.SetInt(playerPrefsKey, 1);
				UpdatePreGameBooster(booster, 3, PLAYER_UNLOCKED_GAME_BOOSTER_LOCATION);
			}
		}

		public static void LockBooster(BoosterInfo.InGameBoosters booster)
		{
			var playerPrefsKey = IN_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			// Locking only resets the flag. The booster count is left unchanged, and a later
			// unlock grants 3 more.
			PlayerPrefs.SetInt(playerPrefsKey, 0);
		}

		public static void LockBooster(BoosterInfo.PreGameBoosters booster)
		{
			var playerPrefsKey = PRE_GAME_BOOSTER_LOCKED_PREFIX_KEY + booster;
			PlayerPrefs.SetInt(playerPrefsKey, 0);
		}

		public static void UnlockBoosters()
		{
			// The stage is read in the active progression context, so during a parallel event the
			// thresholds are compared with the event's stage.
			var currentStage = GetCurrentStageIndex();

			var remoteConfigRawValues = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();

			var MORE_MOVES_STAGE = remoteConfigRawValues.unlockPreGameMoreMoves;

			var LINE_AREA_STAGE = remoteConfigRawValues.unlockPreGameLineArea;

			var RAINBOW_STAGE = remoteConfigRawValues.unlockPreGameRainbow;

			var DOUBLE_LINE_STAGE = remoteConfigRawValues.unlockPreGameDoubleLine;

			var DOUBLE_AREA_STAGE = remoteConfigRawValues.unlockPreGameDoubleArea;

			var RAINBOW_AREA_STAGE = remoteConfigRawValues.unlockPreGameRainbowArea;

			var POPSICLE_STAGE = remoteConfigRawValues.unlockInGamePopsicle;

			var POPSICLE_LINE_STAGE = remoteConfigRawValues.unlockInGamePopsicleLine;

			var RAINBOW_IN_GAME_STAGE = remoteConfigRawValues.unlockInGameRainbow;

			// Each threshold is inclusive. For example, with a threshold of 7, stage 7 unlocks the
			// booster. Boosters are never locked again here when the stage is lower.
			if (currentStage >= MORE_MOVES_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.MORE_MOVES))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.MORE_MOVES);
			}
			
			if (currentStage >= LINE_AREA_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.LINE_AREA))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.LINE_AREA);
			}
			
			if (currentStage >= RAINBOW_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.RAINBOW))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.RAINBOW);
			}
			
			if(currentStage >= DOUBLE_LINE_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.DOUBLE_LINE))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.DOUBLE_LINE);
			}

			if(currentStage >= DOUBLE_AREA_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.DOUBLE_AREA))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.DOUBLE_AREA);
			}

			if (currentStage >= RAINBOW_AREA_STAGE && IsBoosterLocked(BoosterInfo.PreGameBoosters.RAINBOW_AREA))
			{
				UnlockBooster(BoosterInfo.PreGameBoosters.RAINBOW_AREA);
			}

			if (currentStage >= POPSICLE_STAGE && IsBoosterLocked(BoosterInfo.InGameBoosters.POPSICLE))
			{
				UnlockBooster(BoosterInfo.InGameBoosters.POPSICLE);
			}

			if (currentStage >= POPSICLE_LINE_STAGE && IsBoosterLocked(BoosterInfo.InGameBoosters.POPSICLE_LINE))
			{
				UnlockBooster(BoosterInfo.InGameBoosters.POPSICLE_LINE);
			}

			if (currentStage >= RAINBOW_IN_GAME_STAGE && IsBoosterLocked(BoosterInfo.InGameBoosters.RAINBOW))
			{
				UnlockBooster(BoosterInfo.InGameBoosters.RAINBOW);
			}
		}

		public static void SetCurrentChapter(int chapter)
		{
			PlayerPrefs.SetInt(CURRENT_CHAPTER_KEY, chapter);
		}

		public static void SetCurrentDay(int day)
		{
			PlayerPrefs.SetInt(CURRENT_DAY_KEY, day);
		}

		public static int GetCurrentChapter()
		{
			// The chapter and the day both default to 0 when no value has been saved.
			return PlayerPrefs.GetInt(CURRENT_CHAPTER_KEY, 0);
		}

		public static int GetCurrentDay()
		{
			return PlayerPrefs.GetInt(CURRENT_DAY_KEY, 0);
		}

		public static void SetTotalCompletedMissions(int newTotal)
		{
			PlayerPrefs.SetInt(TOTAL_COMPLETED_MISSIONS_KEY, newTotal);
		}

		public static int GetTotalCompletedMissions()
		{
			return PlayerPrefs.GetInt(TOTAL_COMPLETED_MISSIONS_KEY, 0);
		}

		/// <summary>
		/// The mission and narrative strings are stored and returned unchanged; their format is
		/// left to the callers.
		/// </summary>
		public static void SetCompletedMissions(string completedMissions)
		{
			PlayerPrefs.SetString(COMPLETED_MISSIONS_KEY, completedMissions);
		}
		
		public static string GetCompletedMissions()
		{
			return PlayerPrefs.GetString(COMPLETED_MISSIONS_KEY, string.Empty);
		}
		
		public static void SetActiveMissions(string currentMissions)
		{
			PlayerPrefs.SetString(ACTIVE_MISSIONS_KEY, currentMissions);
		}

		public static string GetActiveMissions()
		{
			return PlayerPrefs.GetString(ACTIVE_MISSIONS_KEY, string.Empty);
		}
		
		public static void SetCompletedNarratives(string completedNarratives)
		{
			PlayerPrefs.SetString(COMPLETED_NARRATIVES_KEY, completedNarratives);
		}
		
		public static string GetCompletedNarratives()
		{
			return PlayerPrefs.GetString(COMPLETED_NARRATIVES_KEY, string.Empty);
		}		
		
		public static void SetPlayerName(string pronounLocaleKey, string name)
		{
			// HACK: temporally set the language at English before getting the localized string,
			// so the analytics event is always built from the English term.
			var originalLanguageCode = LocalizationManager.CurrentLanguage;
			
			// Switching to English here makes the analytics title the English term, whatever
			// language the player uses.
			LocalizationManager.CurrentLanguage = "English";
			var pronounLocale = LocalizationManager.GetTermTranslation(
				pronounLocaleKey,
				true
			);

			// The original language is restored right after the lookup, so the UI language is
			// unchanged by the time the event is sent.
			LocalizationManager.CurrentLanguage = originalLanguageCode;

			// Analytics
			var userSetupEvent = new UserSetupEvent { title = pronounLocale, name = name };
			// The event is submitted before the values are saved.
			userSetupEvent.Submit();

			// The locale key is stored rather than the translated text, so GetPlayerName can
			// translate it into whichever language is current later.
			PlayerPrefs.SetString("playerPronounLocaleKey", pronounLocaleKey);
			PlayerPrefs.SetString("playerName", name);
		}

		public static string GetPlayerName()
		{
			var pronounLocaleKey = PlayerPrefs.GetString("playerPronounLocaleKey", string.Empty);
			// The pronoun is translated into the current language on each read.
			var pronounLocale = LocalizationManager.GetTermTranslation(pronounLocaleKey, true);

			var playerName = PlayerPrefs.GetString("playerName", string.Empty);

			// If either the pronoun or the name is missing, the method returns an empty string
			// rather than a partial name.
			if (string.IsNullOrEmpty(pronounLocale) || string.IsNullOrEmpty(playerName))
			{
				return string.Empty;
			}

			/* If the is just the pronoun option selected, it needs different concatenation strategy*/
			if (pronounLocaleKey.Equals(JUST_PRONOUN_LOCALE_KEY))
			{
				// With this option the stored name is returned alone, with no pronoun.
				return $"{playerName}";
			}
			
			// Every other key joins the pronoun and the name through the localized concatenation
			// rule.
			return LocalizationUtils.LocalizedConcatenatePronoun(pronounLocale, playerName);
		}

		public static bool GetLocalNotificationSettings()
		{
			var storedValue = PlayerPrefs.GetInt(NOTIFICATION_SETTINGS_KEY, 0);
			// Any stored value other than 1, including a missing key, reads as disabled.
			return storedValue == 1;
		}

		public static void SetLocalNotificationSettings(bool enable)
		{
			PlayerPrefs.SetInt(NOTIFICATION_SETTINGS_KEY, enable ? 1 : 0);
		}

		public static void SetMuteStatus(MuteSettings settings)
		{
			PlayerPrefs.SetInt(MUTE_SETTINGS_KEY, (int)settings);
		}

		public static MuteSettings GetMuteStatus()
		{
			var muteValue = PlayerPrefs.GetInt(MUTE_SETTINGS_KEY, 0);
			// The stored integer is cast straight to the enum, and a missing key gives the enum's
			// 0 value.
			return (MuteSettings)muteValue;
		}
		public static void SetIsHUDUnlocked(bool value)
		{
			// Unlocked is shown by the key being present, because GetIsHUDUnlocked checks HasKey
			// and not the value. That is why false deletes the key instead of storing 0.
			if (value)
			{
				PlayerPrefs.SetInt(UNLOCKED_HUD_KEY, 1);
			}
			else
			{
				PlayerPrefs.DeleteKey(UNLOCKED_HUD_KEY);
			}
			
		}

		/// <summary>
		/// Method used when the player perform first Facebook Login 
		/// </summary>
		public static void SetFirstFacebookLogin()
		{
			// The time is saved in local time as its default string form and parsed back with
			// DateTime.TryParse.
			PlayerPrefs.SetString(FIRST_FACEBOOK_LOGIN_KEY, DateTime.Now.ToString());
		}

		public static DateTime GetFirstFacebookLogin()
		{
			var str = PlayerPrefs.GetString(FIRST_FACEBOOK_LOGIN_KEY, string.Empty);

			DateTime dateTimeRes;
		
			// An unparsable or missing value gives default(DateTime), which equals the
			// DateTime.MinValue the other date getters return.
			return DateTime.TryParse(str, out dateTimeRes) ? dateTimeRes : default(DateTime);
		}
		
		public static bool GetIsHUDUnlocked()
		{
			// The stored value is never read; only the key's presence counts.
			return PlayerPrefs.HasKey(UNLOCKED_HUD_KEY);
		}

		private void Init()
		{
			// This keeps the status object alive across scene loads.
			DontDestroyOnLoad(gameObject);
			playerBoosters = new BoosterInfo();

			// Runs on Awake, so boosters whose stage thresholds have been reached are unlocked at
			// each start.
			UnlockBoosters();
		}

		public static void NotifySCChanges()
		{
			var preventType = CurrentSC;
			// The user property is set from the stored balance, read again here, before SCChanged
			// handlers run.
			SyriVik.Instance.SetUserProperty(preventType, GetCurrentSC().ToString());

			if (SCChanged != null)
			{
				SCChanged();
			}
		}
		
		public static void UpdateLastApplicationPauseDate()
		{
			PlayerPrefs.SetString(LAST_APPLICATION_PAUSE_DATE_KEY, DateTime.Now.ToString());
		}

		public static DateTime GetLastApplicationPauseDate()
		{
			var strDate = PlayerPrefs.GetString(LAST_APPLICATION_PAUSE_DATE_KEY, string.Empty);
			// Missing or unparsable text gives DateTime.MinValue.
			if (!DateTime.TryParse(strDate, out var resultDate))
			{
				return DateTime.MinValue;
			}

			return resultDate;
		}
		
		public static void SetLastFacebookInviteFriendsDate(DateTime dateTime)
		{
			PlayerPrefs.SetString(LAST_FACEBOOK_INVITE_FRIENDS_DATE_KEY, dateTime.ToString());
		}
		
		public static DateTime GetLastFacebookInviteFriendsDate()
		{
			var strDate = PlayerPrefs.GetString(LAST_FACEBOOK_INVITE_FRIENDS_DATE_KEY, string.Empty);
			if (!DateTime.TryParse(strDate, out var resultDate))
			{
				return DateTime.MinValue;
			}

			return resultDate;
		}
		
		public static void SetFacebookAskedForLivesFriends(string askedForLivesFriends)
		{
			PlayerPrefs.SetString(LAST_FACEBOOK_ASKED_FOR_LIVES_FRIENDS, askedForLivesFriends);
		}
		
		public static string GetFacebookAskedForLivesFriends()
		{
			var askedForLivesFriends = PlayerPrefs.GetString(LAST_FACEBOOK_ASKED_FOR_LIVES_FRIENDS, string.Empty);
			return askedForLivesFriends;
		}

		private void Awake()
		{
			// base.Awake runs first, so the base singleton's Awake logic finishes before Init
			// touches boosters.
			base.Awake();
			Init();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Only the move into the background is recorded; resuming (false) changes nothing.
			if(!pauseStatus) return;
			
			UpdateLastApplicationPauseDate();
		}

		private void OnApplicationQuit()
		{
			// Quitting records the time too, since a pause event may not come before the app
			// exits.
			UpdateLastApplicationPauseDate();
		}

		private void OnDestroy()
		{
		}
	}
}
