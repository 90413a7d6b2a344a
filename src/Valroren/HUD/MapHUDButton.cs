/*
 * Turns a click on this object's Button into one of seven openings. Awake wires OnClick to the
 * Button that RequireComponent guarantees, and OnClick picks the call from the serialized action.
 * Six actions go through MapScreenFlowController; Lives goes to LivesScreenFlow.
 */
using Match3;
using UnityEngine;
using UnityEngine.UI;
using Valroren.ScreenFlow;

namespace Valroren.HUD
{
    /// <summary>
    /// A map HUD button: on click it opens what its action names through the map's screen flows.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MapHUDButton : MonoBehaviour
    {
        public enum MapHUDAction
        {
            Play,
            MissionTablet,
            Shop,
            RewardedVideo,
            DailyReward,
            FacebookConnectReward,
            Lives
        }

        public MapHUDAction action;

        private void Awake()
        {
            // Registered once in Awake, so each click runs OnClick once; calling the public
            // OnClick from code has the same effect.
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public void OnClick()
        {
            // An action value outside the enum matches no case, so nothing opens.
            switch (action)
            {
                case MapHUDAction.Play:
                    MapScreenFlowController.instance.ShowPreGame();
                    break;
                case MapHUDAction.MissionTablet:
                    MapScreenFlowController.instance.ShowMissionTablet();
                    break;
                case MapHUDAction.Shop:
                    MapScreenFlowController.instance.ShowShop();
                    break;
                case MapHUDAction.RewardedVideo:
                    MapScreenFlowController.instance.ShowRewardedVideo();
                    break;
                case MapHUDAction.DailyReward:
                    MapScreenFlowController.instance.ShowDailyReward();
                    break;
                case MapHUDAction.FacebookConnectReward:
                    MapScreenFlowController.instance.ShowFacebookConnectReward();
                    break;
                case MapHUDAction.Lives:
                    // Passing false makes this call not silent, so the lives opening sound plays;
                    // if a refill popup is already up, it is returned and no second one opens.
                    LivesScreenFlow.instance.ShowLivesPopup(false);
                    break;
            }
        }
    }
}
