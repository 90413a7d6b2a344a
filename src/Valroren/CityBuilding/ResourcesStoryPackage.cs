using System.IO;
using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// A story package shipped with the game: a Resources folder holding the same assets as a
    /// downloaded package (StoryPackage's file names, without the extension), e.g.
    /// Resources/StoryDLC/Chapter1/MapElementConfigsList.
    /// </summary>
    public class ResourcesStoryPackage : IStoryPackage
    {
        public const string BUILT_IN_CHAPTER_FOLDER = "StoryDLC/Chapter1";

        private readonly string _folder;

        public ResourcesStoryPackage(string folder = BUILT_IN_CHAPTER_FOLDER)
        {
            _folder = folder.TrimEnd('/');
        }

        public string GetPackageName()
        {
            return Path.GetFileName(_folder);
        }

        public ChapterDLCConfig GetChapterDlcConfig()
        {
            return Load<ChapterDLCConfig>(StoryPackage.CHAPTER_CONFIG);
        }

        public Fungus.CharacterPoolConfig GetCharacterPoolConfig()
        {
            return Load<Fungus.CharacterPoolConfig>(StoryPackage.CHARACTER_POOL_CONFIG);
        }

        public BGPieceList GetBGDlcConfig()
        {
            return Load<BGPieceList>(StoryPackage.BG_PIECE_LIST);
        }

        public MapElementConfigsList GetChangleableObjectDlcConfig()
        {
            return Load<MapElementConfigsList>(StoryPackage.MAP_ELEMENT_CONFIGS_LIST);
        }

        public AsyncOperation GetChangeableObjectDlcConfigAsync()
        {
            return null;
        }

        public GameObject GetRatingDialogPrefab()
        {
            return Load<GameObject>(StoryPackage.RATING_DIALOG);
        }

        private T Load<T>(string assetFileName) where T : Object
        {
            return Resources.Load<T>(_folder + "/" + Path.GetFileNameWithoutExtension(assetFileName));
        }
    }
}
