/*
 * Plays named sound clips through the first mixer found under Resources/TPAudio, gives each play a
 * handle and draws AudioSource players from an object pool. The constructor loads the mixer, sound
 * configs and snapshots and prewarms players, so other methods work once it returns. A play must
 * first pass CanPlaySound's per-name instance limit and cooldown. CreateAndPlaySound then takes a
 * pooled player, picks a clip, starts it and registers the handle. activeHandles, activePlayers
 * and activeCooldowns hold the shared state: a handle stays in the first two until it is
 * deactivated, and a player rejoins the pool when it reports its sound stopped.
 */
namespace FendaDex
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using FendaDex.InteractionAndInterface;
    using UnityEngine;
    using UnityEngine.Audio;

    public class TPAudio : IAudioManager, ITPAppComponent
    {
        /// <summary>
        /// When true, IsMuted reports every sound as muted whatever the player's settings say; Init
        /// forces it to false outside editor platforms.
        /// </summary>
        public bool mute = false;
        private bool currentMuteState;

        private GameObject host;
        /// <summary>
        /// Pool of TPAudioPlayer objects, all parented under the host; a player goes back here
        /// through StoreAudioPlayer when its sound stops.
        /// </summary>
        private TPObjectPool audioSources;
        private Dictionary<string, AudioMixerSnapshot> snapshots;
        /// <summary>
        /// Maps a sound name to its entry; LoadConfig fills it from Resources and AddCustomConfig
        /// extends it.
        /// </summary>
        private Dictionary<string, TPAudioConfigEntry> config;
        /// <summary>
        /// Maps a sound name to the handles of its current plays; CanPlaySound reads the counts and
        /// DeactivateHandle removes handles.
        /// </summary>
        private Dictionary<string, List<TPAudioHandle>> activeHandles;
        /// <summary>
        /// Maps a handle to the player playing it; pause, resume and stop find the player through
        /// this map.
        /// </summary>
        private Dictionary<TPAudioHandle, TPAudioPlayer> activePlayers;
        /// <summary>
        /// Maps a sound name to the Time.time, in seconds, of its last play whose config has a
        /// cooldown.
        /// </summary>
        private Dictionary<string, float> activeCooldowns;
        private AudioMixer mixer;

        private const string MASTER_VOLUME_KEY = "Volume";
        private const string MUSIC_GROUP = "Music";

        private readonly IPlayerAudioConfigProvider playerAudioConfig;

        /// <summary>
        /// Static, so every instance shares it; Init sets it before any log message uses it.
        /// </summary>
        private static string className;
        private const string COULD_NOT_FIND_AUDIO_MIXER_ERROR = "TPAudio: Could not find the specified audio mixer group";
        private const string CONFIG_IS_NULL_ERROR = "TPAudio: config to be added is null";
        private const string NO_AUDIO_ENTRY_TO_BE_ADDED_ERROR = "TPAudio: there is no audio entry to be added.";
        private const string ALREADY_HAVE_THIS_CONFIG_LOG = "TPAudio already have this audio config: {0}";

        /// <summary>
        /// Sets both the pool's initial size and the capacity of the per-name handle lists that
        /// CanPlaySound creates.
        /// </summary>
        private const int INITIAL_HANDLES_LIST_SIZE = 16;

        #region Public Methods

        /// <summary>
        /// Loads the mixer and the configs at once, so every call finds them. The player's sound
        /// choices, when given, mute the music (the entries of the "Music" mixer group) and the
        /// sound effects (every other entry).
        /// </summary>
        public TPAudio(IPlayerAudioConfigProvider playerAudioConfig = null)
        {
            this.playerAudioConfig = playerAudioConfig;
            Init();
        }

        public void AddCustomConfig(TPAudioConfig config)
        {
            // The asserts only report bad input; the if below still skips a null config or a null
            // entry list, so nothing is added.
            FenleLix.Assert(config != null, CONFIG_IS_NULL_ERROR);
            FenleLix.Assert(config.audioEntries != null, NO_AUDIO_ENTRY_TO_BE_ADDED_ERROR);

            if (config != null && config.audioEntries != null)
            {
                foreach (TPAudioConfigEntry entry in config.audioEntries)
                {
                    // A name that is already present keeps its first entry, and the newcomer is
                    // only logged.
                    if (!this.config.ContainsKey(entry.soundName))
                    {
                        // Replaces the entry's own group with the group of the same name in this
                        // manager's mixer, which changes the passed entry object; if no group
                        // matches, the field becomes null.
                        string audioGroupName = entry.audioGroup.name;
                        entry.audioGroup = FindAudioMixerGroup(audioGroupName);
                        this.config.Add(entry.soundName, entry);
                    }
                    else
                    {
                        FenleLix.Log(string.Format(ALREADY_HAVE_THIS_CONFIG_LOG, entry.soundName));
                    }
                }
            }
        }

        public void RemoveCustomConfig(TPAudioConfig config)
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

        public void RemoveAudioConfigEntry(string soundName)
        {
            // Unknown names do nothing; for a known name, its active sounds are stopped before the
            // entry is removed.
            if (config.ContainsKey(soundName))
            {
                StopAllSounds(soundName);
                config.Remove(soundName);
            }
        }

        public void RemoveAllConfigs()
        {
            Dictionary<string, TPAudioConfigEntry>.KeyCollection activeConfigurations = config.Keys;

            // StopAllSounds changes activeHandles, not config, so enumerating config's keys here
            // stays valid.
            foreach (string soundName in activeConfigurations)
            {
                StopAllSounds(soundName);
            }

            config.Clear();
        }

        /// <summary>
        /// Creates a non Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="audioConfig">Settings</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public TPAudioHandle PlaySound(TPAudioConfigEntry audioConfig, bool additively = true, int variation = -1)
        {
            // A refused play returns a handle that was never registered, so pause, resume or stop
            // on it only log a warning.
            if (!CanPlaySound(audioConfig, additively))
            {
                return new TPAudioHandle(null);
            }

            return CreateAndPlaySound(audioConfig, variation);
        }

        /// Creates a non Positional sound controller and plays it immediately
        /// <param name="name">Name of the Sounds</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        public TPAudioHandle PlaySound(string name, bool additively = true, int variation = -1)
        {
            TPAudioConfigEntry config = null;
            bool configFound = this.config.TryGetValue(name, out config);

            // An unknown name logs an error and returns an empty handle rather than throwing.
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
        public TPAudioHandle PlaySound(TPAudioHandle handle, bool additively = true, int variation = -1)
        {
            // Replays by the handle's name, so it uses the config currently registered for that
            // name and returns a new handle.
            return PlaySound(handle.Name, additively, variation);
        }

        /// <summary>
        /// Creates a Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="audioConfig">Settings</param>
        /// <param name="position">Position in space to play</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public TPAudioHandle Play3DSound(TPAudioConfigEntry audioConfig, Vector3 position, bool additively = true, int variation = -1)
        {
            if (!CanPlaySound(audioConfig, additively))
            {
                return new TPAudioHandle(null);
            }

            // Follows the same path as PlaySound, but with is3DSound set so the source is fully
            // spatial at position.
            return CreateAndPlaySound(audioConfig, variation, true, position);
        }

        /// <summary>
        /// Creates a Positional sound controller and plays it immediately
        /// </summary>
        /// <param name="name">Key of the sound configuration</param>
        /// <param name="position">Position in space to play</param>
        /// <param name="additively">If this sound can be played additively meaning there could be multiple instance of this at the same time</param>
        /// <param name="variation">Variation of the sound</param>
        /// <returns>TPAudioHandle</returns>
        public TPAudioHandle Play3DSound(string name, Vector3 position, bool additively = true, int variation = -1)
        {
            TPAudioConfigEntry config = null;
            bool configFound = this.config.TryGetValue(name, out config);

            if (!configFound)
            {
                FenleLix.LogError(string.Format("TPAudio: invalid sound id {0}", name));
                return new TPAudioHandle(null);
            }

            return Play3DSound(config, position, additively, variation);
        }

        public void ResumeSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            audioPlayer.Resume();
        }

        public void PauseSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            // Pausing keeps the handle active, so a paused sound still counts for IsSoundPlaying
            // and against CanPlaySound's limits.
            audioPlayer.Pause();
        }

        public void StopSound(TPAudioHandle handle)
        {
            TPAudioPlayer audioPlayer = GetActiveAudioPlayer(handle);

            if (audioPlayer == null)
            {
                return;
            }

            audioPlayer.Stop();

            // Warning, the audio will not be stored in the time, it will be stored async when
            // the clip ends so do not expect to the existence of the sound in this time
            DeactivateHandle(handle);
        }

        public void ResumeAllSounds(string name)
        {
            // Names never played have no list; a name whose sounds have all stopped keeps an empty
            // list.
            if (!activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = activeHandles[name];
            foreach (TPAudioHandle handle in handlesList)
            {
                ResumeSound(handle);
            }
        }

        public void PauseAllSounds(string name)
        {
            if (!activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = activeHandles[name];
            foreach (TPAudioHandle handle in handlesList)
            {
                PauseSound(handle);
            }
        }

        public void StopAllSounds(string name)
        {
            if (!activeHandles.ContainsKey(name))
            {
                return;
            }

            List<TPAudioHandle> handlesList = activeHandles[name];
            // Walking from the end keeps the indexes valid if stopping a player removes its handle
            // from this same list.
            for (int i = handlesList.Count - 1; i >= 0; i--)
            {
                TPAudioHandle handle = handlesList[i];
                TPAudioPlayer audioPlayer = GetActiveAudioPlayer(handle);
                FenleLix.Assert(audioPlayer != null, "TPAudio: Active handle has not an associated player!");
                audioPlayer.Stop();
            }

            // Empties the name's list whatever the stops did to it.
            handlesList.Clear();
        }

        public bool IsSoundPlaying(string key)
        {
            List<TPAudioHandle> handlesList;
            if (!activeHandles.TryGetValue(key, out handlesList))
            {
                return false;
            }

            // True while any handle of the name is active, paused ones included.
            return handlesList.Count > 0;
        }

        public void SetMixerFloat(string key, float value)
        {
            // The bool result of AudioMixer.SetFloat, false when no exposed parameter has this
            // key, is ignored.
            mixer.SetFloat(key, value);
        }

        public void TransitionToSnapshot(string snapshotName, float time)
        {
            FindAndTransitionToSnapshot(snapshotName, time);
        }

        public void Prewarm(int amount)
        {
            TPObjectPool players = audioSources;

            // Prewarm only adds players, so a pool already at or above amount is left as it is.
            if (players.Count() >= amount)
            {
                return;
            }

            // The loop ends only because each CreatePoolablePlayer(true) call raises the pool's
            // Count by one. Example: with Count 3 and amount 5, two players are created.
            while (players.Count() < amount)
            {
                CreatePoolablePlayer(true);
            }
        }

        #endregion

        #region Private Methods

        private void FindAndTransitionToSnapshot(string snapshotName, float time)
        {
            // An unknown snapshot name is ignored without any log.
            if (snapshots.ContainsKey(snapshotName))
            {
                snapshots[snapshotName].TransitionTo(time);
            }
        }

        private bool CanPlaySound(TPAudioConfigEntry audioConfig, bool additively)
        {
            // Creates the name's list on first use, so the lookups below always find it.
            if (!activeHandles.ContainsKey(audioConfig.soundName))
            {
                activeHandles[audioConfig.soundName] = new List<TPAudioHandle>(INITIAL_HANDLES_LIST_SIZE);
            }

            if (!additively)
            {
                // For a non-additive play, any active instance of the name refuses it, and the
                // cooldown is not checked on this path.
                if (activeHandles[audioConfig.soundName].Count > 0)
                {
                    return false;
                }
            }
            else
            {
                // A play is refused only when the count already exceeds simultaneous. Example:
                // with simultaneous 2, counts 0, 1 and 2 pass, so up to three instances can be
                // active.
                if (activeHandles[audioConfig.soundName].Count > audioConfig.simultaneous)
                {
                    return false;
                }

                if (audioConfig.cooldown > 0 && activeCooldowns.ContainsKey(audioConfig.soundName))
                {
                    // Seconds since the last recorded play are multiplied by 1000, so cooldown is
                    // read as milliseconds. Example: last play at 10.0 s and now 10.15 s gives
                    // 150, which a cooldown of 200 refuses.
                    float timeSinceLastPlay = (Time.time - activeCooldowns[audioConfig.soundName]) * 1000;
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

            // Each play gets a fresh handle, marked Playing before the player receives it.
            TPAudioHandle handle = new TPAudioHandle(audioConfig);
            handle.State = AudioState.Playing;
            // When the handle raises OnStop, it is removed from both activeHandles and
            // activePlayers.
            handle.OnStop += () => 
            {
                this.DeactivateHandle(handle);
            };

            TPAudioPlayer player = GetAudioPlayer();
            AudioSource source = player.AudioSource;
            // Passes a callback rather than a value, so every mute check reads mute and the
            // player's settings at the moment the player asks.
            player.SetAudioHandle(handle, () => IsMuted(audioConfig));

            FenleLix.Assert(variation >= -1, string.Format("[{0}]: Invalid variation range", className));
            FenleLix.Assert(variation < audioConfig.audioClips.Count, string.Format("[{0}]: Variation out of range", className));
            // -1 picks a random clip; Random.Range with int bounds excludes the upper bound.
            // Example: with 3 clips, the index is 0, 1 or 2.
            variation = (variation != -1) ? variation : UnityEngine.Random.Range(0, audioConfig.audioClips.Count);
            source.clip = audioConfig.audioClips[variation];

            source.loop = audioConfig.isLoop;
            // Routes the source to the entry's mixer group, which AddCustomConfig resolves against
            // this mixer for custom entries.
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

            // The play time is recorded only when handle.Name is a key in config whose cooldown is
            // above zero; a handle whose name is not registered never starts a cooldown.
            if (this.config.ContainsKey(handle.Name))
            {
                if (this.config[handle.Name].cooldown > 0)
                {
                    if (activeCooldowns.ContainsKey(handle.Name))
                    {
                        activeCooldowns[handle.Name] = Time.time;
                    }
                    else
                    {
                        activeCooldowns.Add(handle.Name, Time.time);
                    }
                }
            }

            RegisterHandle(handle, player);

            return handle;
        }

        private bool IsMuted(TPAudioConfigEntry audioConfig)
        {
            // The global mute wins, and without a player settings provider the global flag alone
            // decides.
            if (mute || playerAudioConfig == null)
            {
                return mute;
            }

            // Only a group named exactly "Music" counts as music; a null group or any other name
            // follows the sound-effects setting.
            bool isMusic = audioConfig.audioGroup != null && audioConfig.audioGroup.name == MUSIC_GROUP;
            return isMusic ? !playerAudioConfig.IsMusicEnabled : !playerAudioConfig.IsSoundFXEnabled;
        }

        // Used to store poolable player once we reach the end of the clip
        private void StoreAudioPlayer(TPAudioPlayer obj)
        {
            // Hands the player's PoolableObject back to the pool so GetAudioPlayer can reuse it.
            PoolableObject po = obj.GetComponent<PoolableObject>();
            FenleLix.Assert(po != null, string.Format("[{0}]: Null poolable", className));

            audioSources.StoreInstance(po);
        }

        private TPAudioPlayer GetAudioPlayer()
        {
            // A null from the pool means no stored player is free, so a new one is made and
            // returned directly.
            PoolableObject po = audioSources.GetInstance(null);
            TPAudioPlayer player;
            if (po == null)
            {
                player = CreatePoolablePlayer();
            }
            else
            {
                player = po.GetComponent<TPAudioPlayer>();
                // A pooled player that is still mapped to a live handle is not reused; a fresh
                // player is created instead.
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
            // Parenting under the shared host keeps the players alive across scene loads together
            // with it.
            go.transform.SetParent(GetHost().transform);
            PoolableObject po = go.AddComponent<PoolableObject>();
            po.hash = GetHashCode();
            TPAudioPlayer player = go.AddComponent<TPAudioPlayer>();
            player.Init();
            // Whenever the player reports that its sound stopped, it goes back to the pool.
            player.OnSoundStop += () => { StoreAudioPlayer(player); };
            this.audioSources.AddInstance(po, createAndStore);

            // Prewarm and LoadConfig pass true and need only the side effect; GetAudioPlayer
            // passes false and gets the player to play right away.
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
            // Unknown handles, such as refused or already stopped ones, log a warning and yield
            // null, and the callers then do nothing.
            if (!this.activePlayers.ContainsKey(handle))
            {
                FenleLix.LogWarning(string.Format("[{0}]: Invalid handle!", className));
                return null;
            }

            return activePlayers[handle];
        }

        /// <summary>
        /// activePlayers.Add throws if the handle is already a key; CreateAndPlaySound makes a new
        /// handle for every play.
        /// </summary>
        private void RegisterHandle(TPAudioHandle handle, TPAudioPlayer player)
        {
            // Check if its already registered and add it if not
            if (!activeHandles.ContainsKey(handle.Name))
            {
                activeHandles[handle.Name] = new List<TPAudioHandle>();
            }
            activeHandles[handle.Name].Add(handle);

            // Store this handle to an active player
            activePlayers.Add(handle, player);
        }

        private void DeactivateHandle(TPAudioHandle handle)
        {
            // Both removals tolerate a handle that is already gone, so deactivating the same
            // handle a second time changes nothing.
            if (activeHandles.ContainsKey(handle.Name))
            {
                List<TPAudioHandle> list = activeHandles[handle.Name];
                list.Remove(handle);
            }

            if (activePlayers.ContainsKey(handle))
            {
                activePlayers.Remove(handle);
            }
        }

        private AudioMixerGroup FindAudioMixerGroup(string audioGroupName)
        {
            // FindMatchingGroups can return more groups than the named one, so only an exact,
            // case-sensitive name match is accepted; if none matches, an error is logged and null
            // is returned.
            AudioMixerGroup[] groups = mixer.FindMatchingGroups(audioGroupName);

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

        private void LoadConfig()
        {
            config = new Dictionary<string, TPAudioConfigEntry>();
            // Every TPAudioConfig under Resources/TPAudio is merged. A later entry with the same
            // soundName overwrites the earlier one, whereas AddCustomConfig keeps the first.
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
                    // Snapshots are keyed by their own name, and a repeated name keeps the last
                    // one loaded.
                    snapshots[s.name] = s;
                }
            }

            // Prewarms one pooled player per distinct mixer group name. Example: entries in Music,
            // SFX and SFX give two players.
            for (int i = 0; i < groupsNames.Count; i++)
            {
                this.CreatePoolablePlayer(true);
            }
        }

        private void LoadMixer()
        {
            AudioMixer[] mixers = Resources.LoadAll<AudioMixer>("TPAudio");
            // The asserts report when there is no mixer or more than one; the first mixer found is
            // used.
            FenleLix.Assert(mixers.Length > 0, string.Format("[{0}]: Could not find a mixer on Resources/TPAudio/Mixer", className));
            FenleLix.Assert(mixers.Length == 1, string.Format("[{0}]: More than one mixer on TPAudio folder", className));
            mixer = mixers[0];
        }

        /// <summary>
        /// The host object keeps the players across scene loads.
        /// </summary>
        private GameObject GetHost()
        {
            // Unity's == also reports a destroyed host as null, so a new host is created in that
            // case.
            if (host == null)
            {
                host = new GameObject("TPAudio");
                UnityEngine.Object.DontDestroyOnLoad(host);
            }

            return host;
        }

        private void Init()
        {
            // The pool must exist before LoadConfig runs, because LoadConfig prewarms players into
            // it.
            audioSources = new TPObjectPool("TPAudio", INITIAL_HANDLES_LIST_SIZE);
            activeHandles = new Dictionary<string, List<TPAudioHandle>>();
            activePlayers = new Dictionary<TPAudioHandle, TPAudioPlayer>();
            activeCooldowns = new Dictionary<string, float>();

            // Resolves to this class's name, which tags the log messages.
            className = MethodBase.GetCurrentMethod().DeclaringType.Name;

            this.LoadMixer();
            this.LoadConfig();

            // reseting 'mute' outside the editor
            if (!Application.platform.ToString().Contains("Editor"))
            {
                mute = false;
            }

            // Unscaled time keeps mixer snapshot transitions running when Time.timeScale is
            // changed or set to zero.
            mixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
        }

        #endregion

        #region ITPAppComponent

        /// <summary>
        /// The configs were loaded by the constructor; a relaunch after Shutdown keeps them.
        /// </summary>
        void ITPAppComponent.Initialize()
        {
        }

        /// <summary>
        /// Stops every sound; the configs stay loaded.
        /// </summary>
        void ITPAppComponent.Shutdown()
        {
            // Iterates over a copy of the names, so changes to activeHandles during the stops
            // cannot break the enumeration.
            foreach (string soundName in new List<string>(activeHandles.Keys))
            {
                StopAllSounds(soundName);
            }
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            // Always true, since the constructor completes all loading.
            return true;
        }

        #endregion
    }
}
