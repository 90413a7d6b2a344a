namespace FendaDex
{
    using System.Reflection;
    using System;
    using FendaDex.Install;
    using FendaDex.Persistence;
    using FendaDex.GarroNor;
    using UnityEngine;

    /// <summary>
    /// Boots the shared library: shows the wait screen, waits for Firebase dependencies,
    /// initializes TalriDor, then loads the first scene.
    /// </summary>
    public static class TPInitialization
    {
        private const float RESET_TIME = 1F;
        private static TimeSpan startLoadingTime;
        private static WaitAndDoCallback OnSpriteManagerInitialized;
        private static ConditionCheckCallback HaveCoppaCanvasAppeared;
        private static ConditionCheckCallback IsCanvasActive;

        /// <summary>
        /// Each wait runs through FenviZo polling, so this returns before any of the steps after
        /// the wait screen have run.
        /// </summary>
        public static void InitTPLibrary(TPArguments arguments, LoadingScreenBase splashLoadingScreen = null)
        {
            // Count the time it takes to start the game
            startLoadingTime = DateTime.Now.TimeOfDay;
            TPLoadingScreenManager.WaitScreen(0f, splashLoadingScreen);

            TPFirebase.CheckFirebaseDependencies();

            ConditionCheckCallback firebaseResolved = () =>
            {
                return TPFirebase.FirebaseDependenciesResolved;
            };
            WaitAndDoCallback setupTalriDor = () =>
            {
                TalriDor.Initialize(arguments);
            };
            
            // TalriDor.Initialize only runs once Firebase reports its dependencies resolved, so the
            // app never starts against unresolved Firebase.
            FenviZo.RunWhenCondition(firebaseResolved, setupTalriDor);

            ConditionCheckCallback IsTalriDorInitialized = () =>
            {
                return TalriDor.IsInitialized;
            };

            // The delegate is created once and reused if this method is called again.
            OnSpriteManagerInitialized = OnSpriteManagerInitialized ?? new WaitAndDoCallback(FinishInitialization);

            FenviZo.RunWhenCondition(IsTalriDorInitialized, OnSpriteManagerInitialized);
        }

        private static void FinishInitialization()
        {
            if (TPBuildInfo.GetBuildInfo().debugTools)
            {
                FenleLixTools.InstantiateTPCanvas();
            }
            UpdateLoadingProgress();
        }

        private static void UpdateLoadingProgress()
        {
            OnFinishInitialization();
        }

        private static void OnFinishInitialization()
        {
            // Milliseconds since InitTPLibrary started, e.g. start 10:00:00.000 and now
            // 10:00:02.350 gives 2350.
            double initializationTime = (DateTime.Now.TimeOfDay - startLoadingTime).TotalMilliseconds;
            FenleLix.Log ("[TPInitialization] initialization time = " + initializationTime);

            // Only a first install sets the session flag and reports load time, with the
            // milliseconds rounded to a whole number.
            if (TPInstall.IsInstall())
            {
                TPPlayerPrefs.Instance.Set("notFirstSession", true);
                TPInstallAnalytics analytics = new TPInstallAnalytics(WebUtils.GetInternetStatus(), false, Mathf.RoundToInt((float)initializationTime));
                analytics.Submit();
            }
                
            // The scene loads after the install report is submitted, on installs and on later
            // sessions alike.
            TPLoadingScreenManager.LoadScene(EditorStartUp.GetSceneToLoad());
        }
    }
}

namespace FendaDex
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Audio;

    /// <summary>
    /// Pooled sound playback: per-name handle lists, one player per active handle, simultaneous and
    /// cooldown limits, and mixer snapshots.
    /// </summary>
    public class TPAudio : MonoBehaviour
    {
        private static TPAudio instance;

        public bool mute = false;
        private bool currentMuteState;

        private TPObjectPool audioSources;
        private Dictionary<string, AudioMixerSnapshot> snapshots;
        private Dictionary<string, TPAudioConfigEntry> config;
        private Dictionary<string, List<TPAudioHandle>> activeHandles;
        private Dictionary<TPAudioHandle, TPAudioPlayer> activePlayers;
        private Dictionary<string, float> activeCooldowns;
        private AudioMixer mixer;

        private const string MASTER_VOLUME_KEY = "Volume";

        private static string className;
        private const string COULD_NOT_FIND_AUDIO_MIXER_ERROR = "TPAudio: Could not find the specified audio mixer group";
        private const string CONFIG_IS_NULL_ERROR = "TPAudio: config to be added is null";
        private const string NO_AUDIO_ENTRY_TO_BE_ADDED_ERROR = "TPAudio: there is no audio entry to be added.";
        private const string ALREADY_HAVE_THIS_CONFIG_LOG = "TPAudio already have this audio config: {0}";

        private const int INITIAL_HANDLES_LIST_SIZE = 16;

        #region Public Methods

        /// <summary>
        /// Lazily builds a persistent host object on first access, so any static call can create
        /// the whole audio system.
        /// </summary>
        public static TPAudio Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("TPAudio");
                    TPInstanceManager.DontDestroyOnLoad(go);
                    instance = go.AddComponent<TPAudio>();
                    instance.Init();
                }
                return instance;
            }
            // A second assignment is logged and ignored, so the first instance stays in place.
            private set
            {
                if (instance != null)
                {
                    Debug.LogError("TPAudio: Should not create another instance!");
                    return;
                }
                instance = value;
            }
        }

        /// <summary>
        /// Mixer groups are resolved by name against the loaded mixer, and the entry's audioGroup
        /// is replaced by the match, which may be null. Sound names already present keep their old
        /// entry.
        /// </summary>
        public static void AddCustomConfig(TPAudioConfig config)
        {
            FenleLix.Assert(config != null, CONFIG_IS_NULL_ERROR);
            FenleLix.Assert(config.audioEntries != null, NO_AUDIO_ENTRY_TO_BE_ADDED_ERROR);

            if (config != null && config.audioEntries != null)
            {
                foreach (TPAudioConfigEntry entry in config.audioEntries)
                {
                    if (!Instance.config.ContainsKey(entry.soundName))
                    {
                        string audioGroupName = entry.audioGroup.name;
                        entry.audioGroup = FindAudioMixerGroup(audioGroupName);
                        Instance.config.Add(entry.soundName, entry);
                    }
                    else
                    {
                        FenleLix.Log(string.Format(ALREADY_HAVE_THIS_CONFIG_LOG, entry.soundName));
                    }
                }
            }
        }

        public static void RemoveCustomConfig(TPAudioConfig config)
        {
            FenleLix.Assert(config != null, CONFIG_IS_NULL_ERROR);

            if (config != null && config.audioEntries != null)
            {
                foreach (TPAudioConfigEntry entry in config.audioEntries)
                {
                    RemoveAudioConfigEntry(entry.soundName);
                }
            }
        }

        /// <summary>
        /// Sounds playing under this name are stopped before the entry goes, so no player outlives
        /// its config.
        /// </summary>
        public static void RemoveAudioConfigEntry(string soundName)
        {
            if (Instance.config.ContainsKey(soundName))
            {
                TPAudio.StopAllSounds(soundName);
                Instance.config.Remove(soundName);
            }
        }

        public static void RemoveAllConfigs()
        {
            Dictionary<string, TPAudioConfigEntry>.KeyCollection activeConfigurations = Instance.config.Keys;

            foreach (string soundName in activeConfigurations)
            {
                StopAllSounds(soundName);
            }

            Instance.config.Clear();
        }

        /// <summary>
        /// Creates a non Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="audioConfig">Settings</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public static TPAudioHandle PlaySound(TPAudioConfigEntry audioConfig, bool additively = true, int variation = -1)
        {
            // A refused play returns a handle with no config rather than null, so callers can
            // always hold a handle.
            if (!CanPlaySound(audioConfig, additively))
            {
                return new TPAudioHandle(null);
            }

            return Instance.CreateAndPlaySound(audioConfig, variation);
        }

        /// Creates a non Positional sound controller and plays it immediately
        /// <param name="name">Name of the Sounds</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        public static TPAudioHandle PlaySound(string name, bool additively = true, int variation = -1)
        {
            TPAudioConfigEntry config = null;
            bool configFound = Instance.config.TryGetValue(name, out config);

            if (!configFound)
            {
                FenleLix.LogError(string.Format("TPAudio: invalid sound id {0}", name));
                return new TPAudioHandle(null);
            }

            return PlaySound(config, additively, variation);
        }

        /// Creates a non Positional sound controller and plays it immediately
        /// <param name="handle">The handle of the original sound. You can pass the same Sound class that you kept when you created it</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        public static TPAudioHandle PlaySound(TPAudioHandle handle, bool additively = true, int variation = -1)
        {
            // Plays a new sound with the same name; the handle passed in is not resumed.
            return PlaySound(handle.name, additively, variation);
        }

        /// <summary>
        /// Creates a Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="audioConfig">Settings</param>
        /// <param name="position">Position in space to play</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public static TPAudioHandle Play3DSound(TPAudioConfigEntry audioConfig, Vector3 position, bool additively = true, int variation = -1)
        {
            if (!CanPlaySound(audioConfig, additively))
            {
                return new TPAudioHandle(null);
            }

            return Instance.CreateAndPlaySound(audioConfig, variation, true, position);
        }

        /// <summary>
        /// Creates a Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="name">Key of the sound configuration</param>
        /// <param name="position">Position in space to play</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public static TPAudioHandle Play3DSound(string name, Vector3 position, bool additively = true, int variation = -1)
        {
            TPAudioConfigEntry config = null;
            bool configFound = Instance.config.TryGetValue(name, out config);

            if (!configFound)
            {
                FenleLix.LogError(string.Format("TPAudio: invalid sound id {0}", name));
                return new TPAudioHandle(null);
            }

            return Play3DSound(config, position, additively, variation);
        }

        public static void ResumeSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = Instance.GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            audioPlayer.Resume();
        }

        public static void PauseSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = Instance.GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            audioPlayer.Pause();
        }

        public static void StopSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = Instance.GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            // Stop alone does not return the player to the pool; that happens through the player's
            // stop event.
            audioPlayer.Stop();

            // Warning, the audio will not be stored in the time, it will be stored async when
            // the clip ends so do not expect to the existence of the sound in this time
            Instance.DeactivateHandle(handle);
        }

        public static void ResumeAllSounds(string name)
        {
            if (!Instance.activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = Instance.activeHandles[name];
            foreach (TPAudioHandle handle in handlesList)
            {
                ResumeSound(handle);
            }
        }

        public static void PauseAllSounds(string name)
        {
            if (!Instance.activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = Instance.activeHandles[name];
            foreach (TPAudioHandle handle in handlesList)
            {
                PauseSound(handle);
            }
        }

        /// <summary>
        /// Runs backwards because stopping can remove handles from this same list through OnStop.
        /// </summary>
        public static void StopAllSounds(string name)
        {
            if (!Instance.activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = Instance.activeHandles[name];
            for (int i = handlesList.Count - 1; i >= 0; i--)
            {
                TPAudioHandle handle = handlesList[i];
                TPAudioPlayer audioPlayer = Instance.GetActiveAudioPlayer(handle);
                FenleLix.Assert(audioPlayer != null, "TPAudio: Active handle has not an associated player!");
                audioPlayer.Stop();
            }

            // Clears whatever remains, in case stopping did not deactivate every handle.
            handlesList.Clear();
        }

        /// <summary>
        /// Reads the field directly, so unlike the other calls this one does not create the
        /// instance.
        /// </summary>
        public static bool IsSoundPlaying(string key)
        {
            List<TPAudioHandle> handlesList;
            if (!instance.activeHandles.TryGetValue(key, out handlesList))
            {
                return false;
            }

            return handlesList.Count > 0;
        }

        public static void SetMixerFloat(string key, float value)
        {
            Instance.mixer.SetFloat(key, value);
        }

        public static void TransitionToSnapshot(string snapshotName, float time)
        {
            Instance.FindAndTransitionToSnapshot(snapshotName, time);
        }

        /// <summary>
        /// Grows the pool until it holds the given count; the pool is never shrunk.
        /// </summary>
        public static void Prewarm(int amount)
        {
            TPObjectPool players = Instance.audioSources;

            if (players.Count() >= amount)
            {
                return;
            }

            while (players.Count() < amount)
            {
                Instance.CreatePoolablePlayer(true);
            }
        }

        #endregion

        #region Private Methods

        private void FindAndTransitionToSnapshot(string snapshotName, float time)
        {
            if (snapshots.ContainsKey(snapshotName))
            {
                snapshots[snapshotName].TransitionTo(time);
            }
        }

        /// <summary>
        /// Makes sure a handle list exists for the name before checking the limits.
        /// </summary>
        private static bool CanPlaySound(TPAudioConfigEntry audioConfig, bool additively)
        {
            if (!Instance.activeHandles.ContainsKey(audioConfig.soundName))
            {
                Instance.activeHandles[audioConfig.soundName] = new List<TPAudioHandle>(INITIAL_HANDLES_LIST_SIZE);
            }

            // A non-additive sound is refused while any copy is active. Simultaneous and cooldown
            // limits apply only to additive plays.
            if (!additively)
            {
                if (Instance.activeHandles[audioConfig.soundName].Count > 0)
                {
                    return false;
                }
            }
            else
            {
                // Strictly greater than, so with simultaneous 2 a third copy is still allowed and
                // a fourth is refused.
                if (Instance.activeHandles[audioConfig.soundName].Count > audioConfig.simultaneous)
                {
                    return false;
                }

                if (audioConfig.cooldown > 0 && Instance.activeCooldowns.ContainsKey(audioConfig.soundName))
                {
                    // Time.time is in seconds and the cooldown in milliseconds, e.g. 0.15 s since
                    // the last play is 150 and is refused by a cooldown of 200.
                    float timeSinceLastPlay = (Time.time - Instance.activeCooldowns[audioConfig.soundName]) * 1000;
                    if (timeSinceLastPlay < audioConfig.cooldown)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private TPAudioHandle CreateAndPlaySound(TPAudioConfigEntry audioConfig, int variation, bool is3DSound = false, Vector3 position = default(Vector3))
        {
            if (audioConfig == null)
            {
                FenleLix.LogError(string.Format("[{0}]: Invalid config", className));
                return new TPAudioHandle(null);
            }

            TPAudioHandle handle = new TPAudioHandle(audioConfig);
            handle.state = AudioState.Playing;
            // The handle removes itself from the registries when it stops.
            handle.OnStop += () => 
            {
                this.DeactivateHandle(handle);
            };

            TPAudioPlayer player = GetAudioPlayer();
            AudioSource source = player.AudioSource;
            player.SetAudioHandle(handle);

            FenleLix.Assert(variation >= -1, string.Format("[{0}]: Invalid variation range", className));
            FenleLix.Assert(variation < audioConfig.audioClips.Count, string.Format("[{0}]: Variation out of range", className));
            // -1 picks a random clip variation. The asserts only log, so an out-of-range index
            // still reaches the clip list.
            variation = (variation != -1) ? variation : UnityEngine.Random.Range(0, audioConfig.audioClips.Count);
            source.clip = audioConfig.audioClips[variation];

            source.loop = audioConfig.isLoop;
            source.outputAudioMixerGroup = audioConfig.audioGroup;

            if (is3DSound)
            {
                // Configure as Positional
                source.spatialBlend = 1;
                source.transform.position = position;
            }
            else
            {
                // Configure as Non Positional
                source.spatialBlend = 0;
            }

            // KEY: play AudioSource
            source.Play();

            // The cooldown timestamp is recorded only for names in the config, so entries passed
            // in directly without registration have no cooldown.
            if (this.config.ContainsKey(handle.name))
            {
                if (this.config[handle.name].cooldown > 0)
                {
                    if (activeCooldowns.ContainsKey(handle.name))
                    {
                        activeCooldowns[handle.name] = Time.time;
                    }
                    else
                    {
                        activeCooldowns.Add(handle.name, Time.time);
                    }
                }
            }

            // Registered after Play; activePlayers.Add throws if the handle is already registered.
            RegisterHandle(handle, player);

            return handle;
        }

        // Used to store poolable player once we reach the end of the clip
        private void StoreAudioPlayer(TPAudioPlayer obj)
        {
            PoolableObject po = obj.GetComponent<PoolableObject>();
            FenleLix.Assert(po != null, string.Format("[{0}]: Null poolable", className));

            audioSources.StoreInstance(po);
        }

        /// <summary>
        /// Reuses a pooled player unless it is still bound to an active handle, in which case a new
        /// one is made.
        /// </summary>
        private TPAudioPlayer GetAudioPlayer()
        {
            PoolableObject po = audioSources.GetInstance(null);
            TPAudioPlayer player;
            if (po == null)
            {
                player = CreatePoolablePlayer();
            }
            else
            {
                player = po.GetComponent<TPAudioPlayer>();
                if (activePlayers.ContainsValue(player))
                {
                    FenleLix.LogError(string.Format("[{0}]: Player is already active!", className));
                    player = CreatePoolablePlayer();
                }
            }

            return player;
        }

        private TPAudioPlayer CreatePoolablePlayer(bool createAndStore = false)
        {
            GameObject go = new GameObject("TPAudioPlayer");
            TPInstanceManager.DontDestroyOnLoad(go);
            go.transform.SetParent(TPAudio.Instance.transform);
            PoolableObject po = go.AddComponent<PoolableObject>();
            // Tags the poolable with this component's hash code.
            po.hash = GetHashCode();
            TPAudioPlayer player = go.AddComponent<TPAudioPlayer>();
            player.Init();
            // When the sound stops, the player returns itself to the pool.
            player.OnSoundStop += () => { TPAudio.Instance.StoreAudioPlayer(player); };
            this.audioSources.AddInstance(po, createAndStore);

            // Prewarmed players go straight into the pool, so the caller gets null.
            if (createAndStore)
            {
                // When we want to prewarm we dont need the reference of the player
                return null;
            }
            else
            {
                return player;
            }
        }

        private TPAudioPlayer GetActiveAudioPlayer(TPAudioHandle handle)
        {
            if (!this.activePlayers.ContainsKey(handle))
            {
                FenleLix.LogWarning(string.Format("[{0}]: Invalid handle!", className));
                return null;
            }

            return TPAudio.Instance.activePlayers[handle];
        }

        private void RegisterHandle(TPAudioHandle handle, TPAudioPlayer player)
        {
            // Check if its already registered and add it if not
            if (!TPAudio.Instance.activeHandles.ContainsKey(handle.name))
            {
                TPAudio.Instance.activeHandles[handle.name] = new List<TPAudioHandle>();
            }
            TPAudio.Instance.activeHandles[handle.name].Add(handle);

            // Store this handle to an active player
            TPAudio.Instance.activePlayers.Add(handle, player);
        }

        private void DeactivateHandle(TPAudioHandle handle)
        {
            if (TPAudio.Instance.activeHandles.ContainsKey(handle.name))
            {
                List<TPAudioHandle> list = TPAudio.Instance.activeHandles[handle.name];
                list.Remove(handle);
            }

            if (TPAudio.Instance.activePlayers.ContainsKey(handle))
            {
                TPAudio.Instance.activePlayers.Remove(handle);
            }
        }

        private static AudioMixerGroup FindAudioMixerGroup(string audioGroupName)
        {
            // FindMatchingGroups matches by path, so only an exact name match is accepted here.
            AudioMixerGroup[] groups = TPAudio.Instance.mixer.FindMatchingGroups(audioGroupName);

            foreach(var group in groups)
            {
                if (group.name.Equals(audioGroupName))
                {
                    return group;
                }
            }

            FenleLix.LogError(COULD_NOT_FIND_AUDIO_MIXER_ERROR);
            return null;
        }

        /// <summary>
        /// Later files overwrite earlier entries with the same sound name. One player is prewarmed
        /// per distinct mixer group.
        /// </summary>
        private void LoadConfig()
        {
            config = new Dictionary<string, TPAudioConfigEntry>();
            TPAudioConfig[] configEntries = Resources.LoadAll<TPAudioConfig>("TPAudio");
            HashSet<string> groupsNames = new HashSet<string>();

            foreach (TPAudioConfig uConfigFile in configEntries)
            {
                foreach (TPAudioConfigEntry uConfig in uConfigFile.audioEntries)
                {
                    config[uConfig.soundName] = uConfig;
                    groupsNames.Add(uConfig.audioGroup.name);
                }
            }

            TPAudioSnapshotConfig[] snapConfigEntries = Resources.LoadAll<TPAudioSnapshotConfig>("TPAudio");
            snapshots = new Dictionary<string, AudioMixerSnapshot>();
            foreach (TPAudioSnapshotConfig c in snapConfigEntries)
            {
                foreach (AudioMixerSnapshot s in c.snapshotEntries)
                {
                    snapshots[s.name] = s;
                }
            }

            for (int i = 0; i < groupsNames.Count; i++)
            {
                this.CreatePoolablePlayer(true);
            }
        }

        private void LoadMixer()
        {
            AudioMixer[] mixers = Resources.LoadAll<AudioMixer>("TPAudio");
            FenleLix.Assert(mixers.Length > 0, string.Format("[{0}]: Could not find a mixer on Resources/TPAudio/Mixer", className));
            FenleLix.Assert(mixers.Length == 1, string.Format("[{0}]: More than one mixer on TPAudio folder", className));
            // Takes the first mixer even when the asserts fail.
            mixer = mixers[0];
        }

        private void Init()
        {
            audioSources = new TPObjectPool("TPAudio", INITIAL_HANDLES_LIST_SIZE);
            activeHandles = new Dictionary<string, List<TPAudioHandle>>();
            activePlayers = new Dictionary<TPAudioHandle, TPAudioPlayer>();
            activeCooldowns = new Dictionary<string, float>();

            // className is static and used by the log messages.
            className = MethodBase.GetCurrentMethod().DeclaringType.Name;

            // The mixer must load before the config, because the players and group names depend on
            // it.
            this.LoadMixer();
            this.LoadConfig();

            // reseting 'mute' outside the editor
            if (!Application.platform.ToString().Contains("Editor"))
            {
                mute = false;
            }

            // Mixer transitions run in unscaled time, so snapshots still change when the game is
            // paused or timeScale is 0.
            mixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
        }

        #endregion

        #region Unity Delegates

        private void Awake()
        {
            // Components added later are left uninitialized once an instance exists.
            if (instance == null)
            {
                Instance = this;
                Init();
            }
        }

        #endregion
    }
}
