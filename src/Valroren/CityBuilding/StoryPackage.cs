using UnityEngine;
using Valroren.Utils;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// A downloaded story package: a chapter's asset bundle, its assets found by file name.
    /// Everything loads at once (GetChangeableObjectDlcConfigAsync answers null).
    /// </summary>
    public class StoryPackage : IStoryPackage
    {
        public const string CHAPTER_CONFIG = "ChapterDLCConfig.asset";
        public const string CHARACTER_POOL_CONFIG = "CharacterPoolConfig.asset";
        public const string BG_PIECE_LIST = "BGPieceList.asset";
        public const string MAP_ELEMENT_CONFIGS_LIST = "MapElementConfigsList.asset";
        public const string RATING_DIALOG = "RatingDialog.prefab";

        private readonly string _packageName;
        private readonly DLCExplorer _dlcExplorer;

        public StoryPackage(AssetBundle assetBundle)
        {
            _packageName = assetBundle != null ? assetBundle.name : string.Empty;
            _dlcExplorer = new DLCExplorer(assetBundle);
        }

        public string GetPackageName()
        {
            return _packageName;
        }

        public ChapterDLCConfig GetChapterDlcConfig()
        {
            return _dlcExplorer.GetAsset<ChapterDLCConfig>(CHAPTER_CONFIG);
        }

        public Fungus.CharacterPoolConfig GetCharacterPoolConfig()
        {
            return _dlcExplorer.GetAsset<Fungus.CharacterPoolConfig>(CHARACTER_POOL_CONFIG);
        }

        public BGPieceList GetBGDlcConfig()
        {
            return _dlcExplorer.GetAsset<BGPieceList>(BG_PIECE_LIST);
        }

        public MapElementConfigsList GetChangleableObjectDlcConfig()
        {
            return _dlcExplorer.GetAsset<MapElementConfigsList>(MAP_ELEMENT_CONFIGS_LIST);
        }

        public AsyncOperation GetChangeableObjectDlcConfigAsync()
        {
            return null;
        }

        public GameObject GetRatingDialogPrefab()
        {
            return _dlcExplorer.GetAsset<GameObject>(RATING_DIALOG);
        }

        public void UnloadAll()
        {
            _dlcExplorer.UnloadAll();
        }
    }
}
