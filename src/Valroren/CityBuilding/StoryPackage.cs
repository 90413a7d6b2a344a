using System;
using Fungus;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// A story pack read from a Resources folder (built in) or from a downloaded bundle; both hold
    /// the same assets under the names below.
    /// </summary>
    public class StoryPackage : IStoryPackage
    {
        public const string CHAPTER_CONFIG = "ChapterDLCConfig";
        public const string CHARACTER_POOL_CONFIG = "CharacterPoolConfig";
        public const string BG_PIECE_LIST = "BGPieceList";
        public const string MAP_ELEMENT_CONFIGS_LIST = "MapElementConfigsList";
        public const string RATING_DIALOG = "RatingDialog";

        private readonly string _packageName;
        private readonly Func<string, Type, Object> _loadAsset;

        private StoryPackage(string packageName, Func<string, Type, Object> loadAsset)
        {
            _packageName = packageName;
            _loadAsset = loadAsset;
        }

        /// <summary>
        /// Assets at Resources "&lt;folder&gt;/&lt;name&gt;".
        /// </summary>
        public static StoryPackage FromResources(string packageName, string folder)
        {
            return new StoryPackage(packageName, (name, type) => Resources.Load(folder + "/" + name, type));
        }

        /// <summary>
        /// Assets named "&lt;name&gt;.asset" ("&lt;name&gt;.prefab" for the rating dialog) in the bundle.
        /// </summary>
        public static StoryPackage FromBundle(AssetBundle bundle)
        {
            return new StoryPackage(bundle.name, (name, type) =>
                bundle.LoadAsset(name + (type == typeof(GameObject) ? ".prefab" : ".asset"), type));
        }

        public string GetPackageName()
        {
            return _packageName;
        }

        public ChapterDLCConfig GetChapterDlcConfig()
        {
            return _loadAsset(CHAPTER_CONFIG, typeof(ChapterDLCConfig)) as ChapterDLCConfig;
        }

        public CharacterPoolConfig GetCharacterPoolConfig()
        {
            return _loadAsset(CHARACTER_POOL_CONFIG, typeof(CharacterPoolConfig)) as CharacterPoolConfig;
        }

        public BGPieceList GetBGDlcConfig()
        {
            return _loadAsset(BG_PIECE_LIST, typeof(BGPieceList)) as BGPieceList;
        }

        public MapElementConfigsList GetChangleableObjectDlcConfig()
        {
            return _loadAsset(MAP_ELEMENT_CONFIGS_LIST, typeof(MapElementConfigsList)) as MapElementConfigsList;
        }

        /// <summary>
        /// Null: the list is read at once with GetChangleableObjectDlcConfig.
        /// </summary>
        public AsyncOperation GetChangeableObjectDlcConfigAsync()
        {
            return null;
        }

        public GameObject GetRatingDialogPrefab()
        {
            return _loadAsset(RATING_DIALOG, typeof(GameObject)) as GameObject;
        }
    }
}
