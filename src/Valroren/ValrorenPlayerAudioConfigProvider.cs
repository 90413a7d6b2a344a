/*
 * Answers the audio settings interface from the player's stored mute flags: sound effects stay on
 * unless MuteSFX is set, and music stays on unless MuteBGM is set.
 */
using Match3;
using FendaDex.InteractionAndInterface;

namespace Valroren
{
	public class ValrorenPlayerAudioConfigProvider : IPlayerAudioConfigProvider 
	{
		public bool IsSoundFXEnabled
		{
			get
			{
				return !PlayerStatus.GetMuteStatus().HasFlag(MuteSettings.MuteSFX);
			}
		}

		public bool IsMusicEnabled
		{
			get
			{
				return !PlayerStatus.GetMuteStatus().HasFlag(MuteSettings.MuteBGM);
			}
		}
	}
}
