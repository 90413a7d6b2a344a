using CityBuilding.Narrative;
using Valroren.HUD;
using Valroren.ScreenFlow;

namespace CityBuilding
{
    /// <summary>
    /// The map's HUD: the top bar and the bottom bar. DisableHUD hides both until no screen is up
    /// and no dialog is about to play. It also starts the map's rewarded-video request, which
    /// unlocks the video button while an ad is ready, and cancels it when the map goes.
    /// </summary>
    public class CityBuildingHUDController : TPSingleton<CityBuildingHUDController>
    {
        public const string TOP_BAR_GROUP = "TopBar";
        public const string BOTTOM_BAR_GROUP = "MapBottomHUD";

        private bool _hudDisabled;

        public void DisableHUD()
        {
            _hudDisabled = true;
            SetMapHUDShown(false);
        }

        private void SetMapHUDShown(bool shown)
        {
            HUDController.instance.SetDefaultHUDState(TOP_BAR_GROUP, CanvasLayer.DEFAULT, shown);
            HUDController.instance.SetDefaultHUDState(BOTTOM_BAR_GROUP, CanvasLayer.DEFAULT, shown);
        }

        private void Start()
        {
            MapAdsManager.instance.InitRewardedAd();
        }

        private void OnDestroy()
        {
            MapAdsManager.instance.RemoveRewardedAd();
        }

        private void Update()
        {
            if (_hudDisabled && !ScreenManager.instance.HasShownPopups() && !DialogManager.instance.WillPlay)
            {
                _hudDisabled = false;
                SetMapHUDShown(true);
            }
        }
    }
}
