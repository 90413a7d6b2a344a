/*
 * Builds one Skin per group, each holding id-to-skin dictionaries made from a SkinConfig's lists,
 * and serves lookups through static getters on the singleton instance. Loading a group and
 * activating it are separate steps. A group that is active but not loaded is skipped. A group that
 * is loaded but not active is used only if it is the default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valroren.Skins
{
    /// <summary>
    /// Skins by id. Each loaded SkinConfig fills the Skin of its group; a lookup takes the latest
    /// activated group that has the id, else the default group (Resources "Skins/DefaultSkin",
    /// always active). An audio id without a skin plays as itself.
    /// </summary>
    public class SkinManager : TPSingleton<SkinManager>
    {
        public const string DEFAULT_SKIN_CONFIG_PATH = "Skins/DefaultSkin";

        private readonly Dictionary<string, Skin> _skins = new Dictionary<string, Skin>();
        private readonly List<string> _activeGroups = new List<string>();
        private string _defaultGroup;

        protected override void Awake()
        {
            base.Awake();
            var defaultConfig = Resources.Load<SkinConfig>(DEFAULT_SKIN_CONFIG_PATH);
            if (defaultConfig != null)
            {
                LoadSkinConfig(defaultConfig);
                // _defaultGroup stays null when the default asset is missing, so Find then
                // consults only the active groups.
                _defaultGroup = defaultConfig.skinGroup;
            }
        }

        public static PrefabSkin GetPrefabSkin(string id)
        {
            return instance.Find(skin => skin.prefabSkins, id);
        }

        public static AudioSkin GetAudioSkin(string id)
        {
            // GetPrefabSkin may return null, but this never does: an unknown id gets a fresh
            // AudioSkin whose AudioKey is the id itself.
            return instance.Find(skin => skin.AudioSkins, id) ?? new AudioSkin { id = id, AudioKey = id };
        }

        public void LoadSkinConfig(SkinConfig config)
        {
            // Indexer assignment replaces any earlier load of the same group; a null skinGroup
            // throws ArgumentNullException as a dictionary key.
            _skins[config.skinGroup] = new Skin
            {
                prefabSkins = ToDictionary(config.prefabSkins),
                AudioSkins = ToDictionary(config.audioSkins)
            };
        }

        public void UnloadSkinConfig(SkinConfig config)
        {
            _skins.Remove(config.skinGroup);
        }

        public void ActivateSkinGroup(string group)
        {
            // Remove-then-add moves an already active group to the end, so the list holds no
            // duplicates and reactivating raises priority: with active [A, B], activating A gives
            // [B, A] and A wins.
            _activeGroups.Remove(group);
            _activeGroups.Add(group);
        }

        public void DeactivateSkinGroup(string group)
        {
            _activeGroups.Remove(group);
        }

        private T Find<T>(System.Func<Skin, Dictionary<string, T>> kind, string id) where T : BaseSkin
        {
            // Walks from the end so the most recently activated group that has the id wins.
            for (int i = _activeGroups.Count - 1; i >= 0; i--)
            {
                Skin skin;
                T found;
                if (_skins.TryGetValue(_activeGroups[i], out skin) && kind(skin).TryGetValue(id, out found))
                {
                    return found;
                }
            }

            Skin defaultSkin;
            T defaultFound;
            if (_defaultGroup != null && _skins.TryGetValue(_defaultGroup, out defaultSkin) && kind(defaultSkin).TryGetValue(id, out defaultFound))
            {
                return defaultFound;
            }

            return null;
        }

        private static Dictionary<string, T> ToDictionary<T>(List<T> skins) where T : BaseSkin
        {
            var result = new Dictionary<string, T>();
            if (skins != null)
            {
                foreach (var skin in skins)
                {
                    // With duplicate ids in one list, the later entry overwrites the earlier.
                    result[skin.id] = skin;
                }
            }

            return result;
        }
    }
}
