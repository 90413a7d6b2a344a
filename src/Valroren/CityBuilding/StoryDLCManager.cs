using System.Collections.Generic;
using Match3;
using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The story packs loaded: every built-in chapter (Resources "Story/story_chapter_&lt;n&gt;",
    /// from 0 up to the first missing one) and the chapter bundles downloaded since start. The
    /// pack of chapter n is named "story_chapter_&lt;n&gt;"; the next required one is the player's
    /// chapter when it is not loaded.
    /// </summary>
    public class StoryDLCManager
    {
        public const string STORY_DLC_PREFIX = "story_chapter_";
        public const string BUILT_IN_STORY_PATH = "Story/";

        private static StoryDLCManager _instance;

        private readonly List<IStoryPackage> _loadedDLCs = new List<IStoryPackage>();

        public static StoryDLCManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StoryDLCManager();
                }

                return _instance;
            }
        }

        public IEnumerable<IStoryPackage> LoadedDLCs
        {
            get { return _loadedDLCs; }
        }

        private StoryDLCManager()
        {
            for (int chapter = 0; ; chapter++)
            {
                string packageName = STORY_DLC_PREFIX + chapter;
                var package = StoryPackage.FromResources(packageName, BUILT_IN_STORY_PATH + packageName);
                if (package.GetChapterDlcConfig() == null)
                {
                    break;
                }

                _loadedDLCs.Add(package);
            }
        }

        /// <summary>
        /// Null when the player's chapter is loaded.
        /// </summary>
        public string GetNextRequiredDLC()
        {
            string packageName = STORY_DLC_PREFIX + PlayerStatus.GetCurrentChapter();
            foreach (var package in _loadedDLCs)
            {
                if (package.GetPackageName() == packageName)
                {
                    return null;
                }
            }

            return packageName;
        }

        public void LoadStoryDLC(AssetBundle bundle)
        {
            _loadedDLCs.Add(StoryPackage.FromBundle(bundle));
        }
    }
}
