using System.Collections.Generic;
using FendaDex;
using UnityEngine;
using Valroren.ScreenFlow;

namespace Valroren.HUD
{
    /// <summary>
    /// Instantiates the scene's HUD elements on the ScreenManager canvases and keeps each one in
    /// step with its group's state: the group's default state (SetDefaultHUDState), overridden
    /// by the hudStates of every shown screen, oldest first. An element is active when its group
    /// is shown and it is unlocked; an element on a canvas other than DEFAULT is put last there,
    /// above the screens already on it.
    /// </summary>
    public class HUDController : TPSingleton<HUDController>
    {
        public List<HUDElementConfig> elementConfigs = new List<HUDElementConfig>();

        private readonly Dictionary<string, HUDElement> _elements = new Dictionary<string, HUDElement>();
        private readonly Dictionary<string, bool> _unlocked = new Dictionary<string, bool>();
        private readonly Dictionary<string, HUDGroupState> _defaultStates = new Dictionary<string, HUDGroupState>();

        // Configs loaded at run time (a special event's HUD, loaded once per event) stay loaded in
        // the HUD of every later scene, as the event's skins and texts do.
        private static readonly List<HUDElementConfig> _loadedConfigs = new List<HUDElementConfig>();

        protected override void Awake()
        {
            base.Awake();
            foreach (var config in elementConfigs)
            {
                AddElement(config);
            }
            // A config whose bundle was unloaded is gone.
            _loadedConfigs.RemoveAll(config => config == null);
            foreach (var config in _loadedConfigs)
            {
                AddElement(config);
            }
        }

        public void LoadConfig(HUDElementConfig config)
        {
            if (config != null && !_loadedConfigs.Contains(config))
            {
                _loadedConfigs.Add(config);
            }
            AddElement(config);
        }

        private void AddElement(HUDElementConfig config)
        {
            if (config == null || config.prefab == null || _elements.ContainsKey(config.elementId))
            {
                FenleLix.LogWarning("HUDController: HUD element config missing or already loaded");
                return;
            }

            var element = Instantiate(config.prefab.gameObject, ScreenManager.instance.GetCanvas(CanvasLayer.DEFAULT).transform).GetComponent<HUDElement>();
            element.name = config.elementId;
            element.Config = config;
            _elements[config.elementId] = element;
            if (!_unlocked.ContainsKey(config.elementId))
            {
                _unlocked[config.elementId] = config.unlockedByDefault;
            }

            ForceUpdateHUD(config.elementId);
        }

        public HUDElement GetInstantiatedElement(string elementId)
        {
            HUDElement element;
            _elements.TryGetValue(elementId, out element);
            return element;
        }

        /// <summary>
        /// Kept even for an element not loaded yet; takes effect at the next update.
        /// </summary>
        public void SetElementUnlock(string elementId, bool unlocked)
        {
            _unlocked[elementId] = unlocked;
        }

        public void ForceUpdateHUD(string elementId)
        {
            HUDElement element = GetInstantiatedElement(elementId);
            if (element == null)
            {
                return;
            }

            HUDGroupState state = GetGroupState(element.Config.group);
            bool unlocked;
            _unlocked.TryGetValue(elementId, out unlocked);

            Transform canvas = ScreenManager.instance.GetCanvas(state.layer).transform;
            if (element.transform.parent != canvas)
            {
                element.transform.SetParent(canvas, false);
            }

            if (state.layer != CanvasLayer.DEFAULT)
            {
                element.transform.SetAsLastSibling();
            }

            element.gameObject.SetActive(state.shown && unlocked);
        }

        public void ForceUpdateHUD()
        {
            foreach (var elementId in new List<string>(_elements.Keys))
            {
                ForceUpdateHUD(elementId);
            }
        }

        public bool IsHUDGroupShown(string group)
        {
            return GetGroupState(group).shown;
        }

        public void SetDefaultHUDState(string group, CanvasLayer layer, bool shown)
        {
            _defaultStates[group] = new HUDGroupState { group = group, layer = layer, shown = shown };
            ForceUpdateHUD();
        }

        /// <summary>
        /// Called by ScreenManager when a screen is shown or hidden; does nothing in a scene
        /// without HUD.
        /// </summary>
        public static void Refresh()
        {
            if (_instance != null)
            {
                _instance.ForceUpdateHUD();
            }
        }

        private HUDGroupState GetGroupState(string group)
        {
            HUDGroupState state;
            if (!_defaultStates.TryGetValue(group, out state))
            {
                state = new HUDGroupState { group = group };
            }

            foreach (var config in ScreenManager.instance.GetShownConfigs())
            {
                foreach (var screenState in config.hudStates)
                {
                    if (screenState.group == group)
                    {
                        state = screenState;
                    }
                }
            }

            return state;
        }
    }
}
