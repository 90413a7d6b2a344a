/*
 * Startup singleton that first migrates a stored fixture version. It then fills TPArguments with
 * the game's fixtures provider, save manager, audio provider and ad criteria, and passes them with
 * the splash screen to TalriDor.Initialize. UserConsentSolver is never set here.
 */
using FendaDex;
using FendaDex.Fixture;
using FendaDex.Persistence;
using UnityEngine;
using Valroren;
using Valroren.Ads;
using Valroren.Fixtures;
using Game.Scripts.General;

namespace Valroren
{
    public class ValrorenInitialization : TPSingleton<ValrorenInitialization>
    {
        /// <summary>
        /// Screen handed to TalriDor.Initialize, assigned on the component.
        /// </summary>
        public LoadingScreenBase SplashLoadingScreen;

		/// <summary>
		/// Copies the int under the old Unity PlayerPrefs key into TPPlayerPrefs under the new key.
		/// It does so only when the old key exists and the new one does not, so later starts never
		/// overwrite a value already migrated. The old key is left in place.
		/// </summary>
		private static void MoveFixtureVersionToTPPlayerPrefs()
		{
            var oldKey = "FixtureVersion";
            var newKey = "GameFixVersion";
			
            var previousPlayerPrefsHasKey = PlayerPrefs.HasKey(oldKey);
            if (!previousPlayerPrefsHasKey)
            {
                return;
            }
            
            var nexTpPlayerPrefsHasKey = TPPlayerPrefs.Instance.HasKey(newKey);
            if (nexTpPlayerPrefsHasKey)
            {
                return;
            }
		
            var intValue = PlayerPrefs.GetInt(oldKey);
			
            TPPlayerPrefs.Instance.Set(newKey, intValue);
		}

		private IFixturesProvider GetFixturesProvider()
		{
			IFixturesProvider result = new FixtureProvider();

			return result;
		}

		/// <summary>
		/// The migration runs before TalriDor.Initialize so that start-up sees the migrated version.
		/// </summary>
		void Start () 
        {
			MoveFixtureVersionToTPPlayerPrefs();

			var arguments = new TPArguments();

			arguments.GameFixturesProvider = GetFixturesProvider();

			arguments.GameSaveManager = new ValrorenGameSaveContentProvider();
			arguments.PlayerAudioConfigProvider = new ValrorenPlayerAudioConfigProvider();

			// One TutorialCriterion object serves both interstitial slots, and one
			// RewardedCriteria object serves both rewarded slots, so load and show decisions share
			// its state.
			var interstitialAdCriterion = new TutorialCriterion();
			arguments.InterstitialLoadAdCriterion = interstitialAdCriterion;
			arguments.InterstitialShowAdCriterion = interstitialAdCriterion;

			var rewardedAdCriterion = new RewardedCriteria();
			arguments.RewardedLoadAdCriterion = rewardedAdCriterion;
			arguments.RewardedShowAdCriterion = rewardedAdCriterion;

			TalriDor.Initialize(arguments, SplashLoadingScreen);
		}
	}
}
