/*
 * Defines the asset type for a parallel progression event and a wrapper that reads that event's
 * assets from an AssetBundle by fixed file names. Every getter goes through one DLCExplorer built
 * from the bundle, so callers never deal with asset paths. Most getters return the asset directly.
 * The HUD getter builds a list, and the language getter takes a component from a prefab. UnloadAll
 * is forwarded to the same explorer.
 */
using FendaDex;
using UnityEngine;

namespace Valroren.SpecialEvents
{
    /// <summary>
    /// Adds nothing to SpecialEventConfigBase. It is a distinct type that the Create menu can make
    /// and that GetEventConfig loads by type.
    /// </summary>
    [CreateAssetMenu(fileName = "ParallelProgressionEvent", menuName = "SpecialEvents/Parallel Progression Event")]
    public class ParallelProgressionEvent : SpecialEventConfigBase
    {
    }

    public class ParallelProgressionDLC
    {
        #region constants
        private const string MAP_BUTTON_ASSET_PATH = "EventAccessHUDButton.prefab";
        private const string EVENT_CONFIG_ASSET_PATH = "EventConfig.asset";
        private const string EVENT_PROGRESSION_CONFIG_PATH = "ParallelProgressionConfig1.asset";
        private const string EVENT_MAP_ASSET_PATH = "EventMap.prefab";
        private const string MAP_BACKGROUND_ASSET_PATH = "EventBackground.prefab";
        private const string BOTTOM_TIMER_HUD_CONFIG = "BottomTimerHUD.asset";
        private const string EXIT_BUTTON_HUD_CONFIG = "ExitButtonHUD.asset";
        private const string REWARD_POPUP_CONFIG = "RewardPopupConfig.asset";
        private const string INFO_POPUP_CONFIG = "InfoPopupConfig.asset";
        private const string END_OF_EVENT_CONFIG = "EndOfEventPopupConfig.asset";
        private const string EVENT_START_POPUP_CONFIG = "EventStartPopupConfig.asset";
        private const string SKIN_CONFIG_PATH = "EventSkin.asset";
        private const string LOCALIZATION_SOURCE_PATH = "I2LanguagesEvent.prefab";
        private const string AUDIO_CONFIG_PATH = "EventAudioConfig.asset";
        #endregion

        /// <summary>
        /// Created once per bundle and shared by every getter.
        /// </summary>
        private Utils.DLCExplorer _dlcExplorer;

        public ParallelProgressionDLC(AssetBundle assetBundle)
        {
            _dlcExplorer = new Utils.DLCExplorer(assetBundle);
        }

        public GameObject GetEventMapButton()
        {
            return _dlcExplorer.GetAsset<GameObject>(MAP_BUTTON_ASSET_PATH);
        }

        public ParallelProgressionEvent GetEventConfig()
        {
            return _dlcExplorer.GetAsset<ParallelProgressionEvent>(EVENT_CONFIG_ASSET_PATH);
        }

        public Match3.ProgressionConfig GetEventProgressionConfig()
        {
            // Looked up as EventProgressionConfig and returned through the ProgressionConfig base
            // type, so the bundle asset must be of that subtype.
            return _dlcExplorer.GetAsset<Match3.EventProgressionConfig>(EVENT_PROGRESSION_CONFIG_PATH);
        }

        public GameObject GetEventMapBackground()
        {
            return _dlcExplorer.GetAsset<GameObject>(MAP_BACKGROUND_ASSET_PATH);
        }

        public GameObject GetEventMapLayout()
        {
            return _dlcExplorer.GetAsset<GameObject>(EVENT_MAP_ASSET_PATH);
        }

        public Skins.SkinConfig GetSkinConfig()
        {
            return _dlcExplorer.GetAsset<Skins.SkinConfig>(SKIN_CONFIG_PATH);
        }

        public TPAudioConfig GetAudioConfig()
        {
            return _dlcExplorer.GetAsset<TPAudioConfig>(AUDIO_CONFIG_PATH);
        }

        /// <summary>
        /// Builds a new list on each call, with the bottom timer config first and the exit button
        /// config second.
        /// </summary>
        public System.Collections.Generic.List<HUD.HUDElementConfig> GetHUDConfigs()
        {
            var result = new System.Collections.Generic.List<HUD.HUDElementConfig>();

            result.Add(_dlcExplorer.GetAsset<HUD.HUDElementConfig>(BOTTOM_TIMER_HUD_CONFIG));
            result.Add(_dlcExplorer.GetAsset<HUD.HUDElementConfig>(EXIT_BUTTON_HUD_CONFIG));

            return result;
        }

        public I2.Loc.LanguageSource GetLanguageSource()
        {
            // The language source lives on a prefab, so the GameObject is loaded and its
            // LanguageSource component taken. The assert checks that the component exists.
            GameObject localizationAssetObject = _dlcExplorer.GetAsset<GameObject>(LOCALIZATION_SOURCE_PATH);
            I2.Loc.LanguageSource localizationAsset = localizationAssetObject.GetComponent<I2.Loc.LanguageSource>();
            FenleLix.Assert(localizationAsset != null);
            return localizationAsset;
        }

        public ScreenFlow.ScreenConfig GetRewardPopupConfig()
        {
            return _dlcExplorer.GetAsset<ScreenFlow.ScreenConfig>(REWARD_POPUP_CONFIG);
        }

        public ScreenFlow.ScreenConfig GetInfoPopupConfig()
        {
            return _dlcExplorer.GetAsset<ScreenFlow.ScreenConfig>(INFO_POPUP_CONFIG);
        }

        public ScreenFlow.ScreenConfig GetEndOfEventPopupConfig()
        {
            return _dlcExplorer.GetAsset<ScreenFlow.ScreenConfig>(END_OF_EVENT_CONFIG);
        }

        public ScreenFlow.ScreenConfig GetEventStartPopupConfig()
        {
            return _dlcExplorer.GetAsset<ScreenFlow.ScreenConfig>(EVENT_START_POPUP_CONFIG);
        }

        /// <summary>
        /// Forwards to the explorer after the event's assets are no longer needed.
        /// </summary>
        public void UnloadAll()
        {
            _dlcExplorer.UnloadAll();
        }
    }
}
