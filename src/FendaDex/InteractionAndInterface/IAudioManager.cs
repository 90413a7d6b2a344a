namespace FendaDex.InteractionAndInterface
{
	/// <summary>
	/// Interface que controla a forma com que os sons são tocados.
	/// </summary>
	public interface IAudioManager
	{
		/// <summary>
		/// Adds a custom player audio configuration that has priority over the existing one. 
		/// </summary>
		/// <param name="config">The custom player audio configuration.</param>
		void AddCustomConfig(TPAudioConfig config);

		/// <summary>
		/// Removes the custom player audio configuration added by AddCustomPlayerAudioConfig.
		/// </summary>
		/// <param name="config">The custom player audio configuration.</param>
		void RemoveCustomConfig(TPAudioConfig config);

		/// <summary>
		/// Remove the configuration entry with the given sound id.
		/// </summary>
		void RemoveAudioConfigEntry(string soundName);
		
		/// <summary>
		/// Remove all configuration entries.
		/// </summary>
		void RemoveAllConfigs();

		/// <summary>
		/// Cria um som a partir de uma configuração.
		/// </summary>
		TPAudioHandle PlaySound(TPAudioConfigEntry audioConfig, bool additively = true, int variation = -1);

		/// <summary>
		/// Cria um som a partir de uma string.
		/// </summary>
		TPAudioHandle PlaySound(string name, bool additively = true, int variation = -1);
		
		/// <summary>
		/// Plays a sound from the given handle..
		/// </summary>
		/// <param name="handle">The handle.</param>
		/// <param name="additively">
		/// if BehaviourProperties true (Add) it will play additional instances (up until the max simultaneous instances).
		/// if false, it will return the existing handle.
		/// </param>
		/// <param name="variation">
		/// if more than 0 will replace variations randomization and use the one informed. 
		/// </param>
		TPAudioHandle PlaySound(TPAudioHandle handle, bool additively = true, int variation = -1);

		/// <summary>
		/// Creates a 3D sound from a configuration.
		/// </summary>
		/// <param name="audioConfig">The audio configuration to be played.</param>
		/// <param name="position">The sound position in the world as a vector.</param>
		/// <param name="additively">
		/// if BehaviourProperties true (Add) it will play additional instances (up until the max simultaneous instances).
		/// if false, it will return the existing handle
		/// </param> 
		/// <param name="variation">
		/// if more than 0 will replace variations randomization and use the one informed.
		/// </param>
		TPAudioHandle Play3DSound(TPAudioConfigEntry audioConfig, UnityEngine.Vector3 position, bool additively = true,
			int variation = -1);

		/// <summary>
		/// Create a 3D sound from an audioConfig string.
		/// </summary>
		/// <param name="name"> The audioConfig to be played configuration identification (name) as string.</param>
		/// <param name="position">The sound position in the world as a vector.</param>
		/// <param name="additively">
		/// if BehaviourProperties true (Add) it will play additional instances (up until the max simultaneous instances)
		/// if false, it will return the existing handle
		/// </param>
		/// <param name="variation">
		/// If more than 0 wiil replace variations randomization and use the one informed.
		/// </param>
		TPAudioHandle Play3DSound(string name, UnityEngine.Vector3 position, bool additively = true, int variation = -1);
		
		/// <summary>
		/// Resumes a sound currently paused by the player.
		/// </summary>
		/// <param name="handle"> The handle containig the audioConfig to be played</param>
		void ResumeSound(TPAudioHandle handle);

		/// <summary>
		/// Pauses a sound that was initiated by this AudioManager.
		/// </summary>
		/// <param name="handle">The handle containig the audioConfig to be played</param>
		void PauseSound(TPAudioHandle handle);

		/// <summary>
		/// Stops a sound from playing.
		/// </summary>
		/// <param name="handle">The handle containig the audioConfig to be played</param>
		void StopSound(TPAudioHandle handle);

		/// <summary>
		/// Resumes every sound containing this name.
		/// </summary>
		void ResumeAllSounds(string name);

		/// <summary>
		/// Pauses every sound in the game containing this name.
		/// </summary>
		void PauseAllSounds(string name);

		/// <summary>
		/// Stops every sound in the game containing this name.
		/// </summary>
		void StopAllSounds(string name);

		/// <summary>
		/// Checks if a sound is playing.
		/// </summary>
		/// <param name="key">a sound ID</param>
		bool IsSoundPlaying(string key);

		/// <summary>
		/// Sets an AudioMixer float.
		/// </summary>
		/// <param name="key">A ID assigned in the mixer to a float.</param>
		/// <param name="value">A target value for the float being set.</param>
		void SetMixerFloat(string key, float value);

		/// <summary>
		/// Go to the snapshop desired on the time informed by the dev.
		/// </summary>
		/// <param name="snapshotName">The name of the snapshot</param>
		/// <param name="time">transition time in seconds</param>
		void TransitionToSnapshot(string snapshotName, float time);

		/// <summary>
		/// Prewarm the amount given to the pool creation.
		/// </summary>
		/// <param name="amount">Integer how much the pool should be filled with.</param>
		void Prewarm(int amount);
	}
}
