/*
 * Lets ads load and show only once the tutorial is over. Both checks ignore the location and
 * mediator state, and rely only on the player's current stage index.
 */
using System;
using JetBrains.Annotations;
using FendaDex.Ads;
using FendaDex.Ads.Mediation;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;

namespace Valroren.Ads
{
    [UsedImplicitly]
    public class TutorialCriterion : ILoadAdCriterion, IShowAdCriterion
    {
        private const int LAST_TUTORIAL_STAGE = 7;

        /// <summary>
        /// Both interface checks report the game-criteria category.
        /// </summary>
        LoadCriterionType ILoadAdCriterion.Type => LoadCriterionType.GameCriteria;
        ShowCriterionType IShowAdCriterion.Type => ShowCriterionType.GameCriteria;

        public bool CanShowAd(AdLocation gameLocation, AdLocation actualLocation, IReadOnlyMediatorInfoState mediatorInfoState)
        {
            return HasPassedTutorialStages();
        }

        public bool CanLoadAd(AdLocation location, IReadOnlyMediatorInfoState mediatorInfoState)
        {
            return HasPassedTutorialStages();
        }

        private bool HasPassedTutorialStages()
        {
            // Index 9 gives 8, which is above 7, so ads are allowed; index 8 gives 7 and blocks
            // them.
            var currentStage = Match3.PlayerStatus.GetCurrentStageIndex() - 1;
            return (currentStage > LAST_TUTORIAL_STAGE);
        }
    }
}
