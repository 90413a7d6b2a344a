/*
 * Writes a one-line summary of the device's audio state to the sound_state user property each time
 * the session raises SessionStart. The string combines the native volume, the player's music and
 * sound-effect switches, earphone use and whether other audio is playing in the background. The
 * lifecycle methods do nothing; the event subscription made in the constructor is what drives the
 * handler.
 */
using System;
using System.Text;
using FendaDex.App;
using FendaDex.Native.Audio;

namespace FendaDex.InteractionAndInterface
{
	internal class AudioAnalyticsHandler : ITPAppComponent
	{
		private const string USER_PROPERTY_NAME = "sound_state";
		private const string PROPERTY_SEPARATOR = "-";
		private const string EARPHONES = "earphones";
		private const string SPEAKER = "speaker";
		private const string BACKGROUND_SOUND = "back";
		private const string APP_SOUND = "app";

		private readonly ISession sessionManager;
		private readonly IPlayerAudioConfigProvider playerAudioConfigProvider;
		private readonly INativeAudio nativeAudioHandler;
		private readonly IUserPropertyManager userPropertyManager;

		private bool initialized = false;

		/// <summary>
		/// Indexed [music, sfx] with 1 meaning enabled: [0,0] gives musicsfx_off, [0,1] music_off,
		/// [1,0] sfx_off and [1,1] musicsfx_on.
		/// </summary>
		private static readonly string[,] MUSIC_SFX_STATES = new string[,]
		{
			{"musicsfx_off", "music_off" },
			{"sfx_off", "musicsfx_on" }
		};

		public AudioAnalyticsHandler(ISession sessionManager, IPlayerAudioConfigProvider playerAudioConfigProvider, INativeAudio nativeAudioHandler, IUserPropertyManager userPropertyManager)
		{
			sessionManager.ThrowIfNull(nameof(sessionManager));
			playerAudioConfigProvider.ThrowIfNull(nameof(playerAudioConfigProvider));
			nativeAudioHandler.ThrowIfNull(nameof(nativeAudioHandler));
			userPropertyManager.ThrowIfNull(nameof(userPropertyManager));

			this.sessionManager = sessionManager;
			this.playerAudioConfigProvider = playerAudioConfigProvider;
			this.nativeAudioHandler = nativeAudioHandler;
			this.userPropertyManager = userPropertyManager;

			// Subscribing here means the property is set on every session start from construction
			// on, whether or not Initialize is called.
			this.sessionManager.SessionStart += SessionManagerOnSessionStart;
		}

		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}

		public void NotifyAppPause()
		{
		}

		public void NotifyAppResume()
		{
		}

		public void NotifyGotFocus()
		{
		}

		public void NotifyLostFocus()
		{
		}

		public void ForcePersist()
		{
		}

		public bool Initialized()
		{
			return true;
		}

		private void SessionManagerOnSessionStart(object sender, EventArgs eventArgs)
		{
			SetAudioUserProperties();
		}

		private void SetAudioUserProperties()
		{
			string formattedPropertyString = GetFormattedPropertyString();
			userPropertyManager.SetUserProperty(USER_PROPERTY_NAME, formattedPropertyString);
		}

		/// <summary>
		/// Joins four parts with hyphens; for example, volume 0.5 with music on, effects off,
		/// earphones in and no background audio gives 50-sfx_off-earphones-app.
		/// </summary>
		private string GetFormattedPropertyString()
		{
			var formattedPropertyString = new StringBuilder();

			// Volume is scaled to a percentage and truncated by the int cast, so 0.756 becomes 75.
			formattedPropertyString.Append((int) (nativeAudioHandler.GetVolume() * 100d));
			formattedPropertyString.Append(PROPERTY_SEPARATOR);

			int isMusicEnabled = playerAudioConfigProvider.IsMusicEnabled ? 1 : 0;
			int isSoundFXEnabled = playerAudioConfigProvider.IsSoundFXEnabled ? 1 : 0;

			string musicSFXState = MUSIC_SFX_STATES[isMusicEnabled, isSoundFXEnabled];
			formattedPropertyString.Append(musicSFXState);
			formattedPropertyString.Append(PROPERTY_SEPARATOR);

			string hasEarphones = nativeAudioHandler.IsUsingEarphones() ? EARPHONES : SPEAKER;
			formattedPropertyString.Append(hasEarphones);
			formattedPropertyString.Append(PROPERTY_SEPARATOR);

			string backAppSound =
				nativeAudioHandler.HasBackGroundSoundPlaying() ? BACKGROUND_SOUND : APP_SOUND;
			formattedPropertyString.Append(backAppSound);

			return formattedPropertyString.ToString();
		}
	}
}
