/*
 * Opens the pre-game popup and the missing-booster popup through ScreenManager. ShowPreGamePopup
 * hooks Play so the popup goes inert and the Match3 scene loads, using the map flow's loading time
 * and loading prefab. HidePreGame hides the pre-game popup shown most recently, if there is one.
 */
using System;
using FendaDex;
using Match3;
using UnityEngine;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// The level-start popup: Play loads the "Match3" scene behind the map's loading screen.
    /// </summary>
    public class PreGameScreenFlow : TPSingleton<PreGameScreenFlow>
    {
        public const string PRE_GAME_POPUP_ID = "preGamePopup";
        public const string NOT_ENOUGH_BOOSTER_POPUP_ID = "preGameNotEnoughBoosterPopup";
        public const string MATCH3_SCENE_NAME = "Match3";

        public PreGamePopup ShowPreGamePopup()
        {
            var popup = ScreenManager.instance.ShowPopup<PreGamePopup>(PRE_GAME_POPUP_ID);
            FenleLix.Assert(popup != null, "PreGameScreenFlow: pre-game popup is null!");

            // The handler goes on the instance just created. SetInteractable(false) runs before
            // LoadScene, so the popup is already inert while the scene loads.
            popup.OnPlay += () =>
            {
                popup.SetInteractable(false);
                var mapFlow = MapScreenFlowController.instance;
                ScreenManager.instance.LoadScene(MATCH3_SCENE_NAME, mapFlow.loadingTime, mapFlow.loadingScreenPrefab);
            };

            return popup;
        }

        public void HidePreGame()
        {
            var popup = ScreenManager.instance.GetShownPopup(PRE_GAME_POPUP_ID);
            // Unity's bool conversion treats a null or destroyed popup as absent, so there is
            // nothing to hide.
            if (popup)
            {
                popup.Hide();
            }
        }

        /// <summary>
        /// Tells the player a pre-game booster is missing; onClose runs when the popup hides.
        /// </summary>
        public TPScreenBase ShowNotEnoughBoosterPopup(BoosterInfo.PreGameBoosters booster, Sprite boosterSprite,
            Action onClose, PreGameContext context)
        {
            var popup = ScreenManager.instance.ShowPopup(NOT_ENOUGH_BOOSTER_POPUP_ID);
            FenleLix.Assert(popup != null, "PreGameScreenFlow: not enough booster popup is null!");

            if (onClose != null)
            {
                // This handler is added after ScreenManager's own OnHide handler. So when onClose
                // runs, the popup no longer counts as shown and the HUD has been refreshed.
                popup.OnHide += onClose;
            }

            return popup;
        }
    }
}
