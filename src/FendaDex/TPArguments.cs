/*
 * Gathers the providers and ad criteria that start-up needs into settable interface slots. Nothing
 * here checks or copies them, so one object may fill several slots.
 */
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Fixture;
using FendaDex.InteractionAndInterface;
using FendaDex.PrivacyPolicy;
using FendaDex.SaveArchive;

namespace FendaDex
{
	/// <summary>
	/// Dependencies handed to TalriDor.Initialize. Any property left unset stays null.
	/// </summary>
	public class TPArguments 
	{
		public IFixturesProvider GameFixturesProvider { get; set; }

		public IGameSaveManager GameSaveManager { get; set; }
		public IPlayerAudioConfigProvider PlayerAudioConfigProvider { get; set; }

		public ILoadAdCriterion InterstitialLoadAdCriterion { get; set; }
		public IShowAdCriterion InterstitialShowAdCriterion { get; set; }

		public ILoadAdCriterion RewardedLoadAdCriterion { get; set; }
		/// <summary>
		/// The rewarded show slot takes an IExpirableShowAdCriterion, a different interface from
		/// the interstitial show slot.
		/// </summary>
		public IExpirableShowAdCriterion RewardedShowAdCriterion { get; set; }

		public IUserConsentSolver UserConsentSolver { get; set; }
	}
}
