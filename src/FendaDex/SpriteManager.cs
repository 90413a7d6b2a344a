/*
 * Chooses a resolution tier from the screen height and loads sprites from the matching tier folder
 * under Resources. Start sets the static tier and scale factors, and SetResolutionVariant repeats
 * the same logic. LoadSprite inserts the upper-cased tier folder before the file name, optionally
 * stripping hd, sd or ld folders from the path first. Until a tier is set, the general tier loads
 * paths unchanged.
 */
using UnityEngine;

namespace FendaDex
{
    public class SpriteManager : MonoBehaviour
    {
        #region enums
        public enum ApplicationResolution
        {
            hd,
            sd,
            ld,
            general
        }
        #endregion

        #region static
        public static ApplicationResolution currentResolution = ApplicationResolution.general;
        public static float scaleFactor { get; private set; }
        public static float inverseScaleFactor;
        #endregion

        #region private
        /// <summary>
        /// Inserts the tier folder before the last path segment. For example, "UI/Icons/coin" with
        /// sd becomes "UI/Icons/SD/coin".
        /// </summary>
        private static string GetLocation(string path, ApplicationResolution variant)
        {
            string[] folderStructure = path.Split('/');
            string updatedPath = string.Empty;

            string variantToCheck = variant.ToString().ToUpper() + "/";
            for (int i = 0; i < folderStructure.Length; i++)
                updatedPath += i == folderStructure.Length - 1 ? variantToCheck + folderStructure[i] : folderStructure[i] + "/";
            

            return updatedPath;
        }
        private static bool IsVariantFolder(string folderName)
        {
            // The match ignores case because the name is lower-cased and the enum names are lower
            // case. The name "general" is never treated as a variant folder.
            string internalFolderName = folderName.ToLower();
            string hd = ApplicationResolution.hd.ToString();
            string sd = ApplicationResolution.sd.ToString();
            string ld = ApplicationResolution.ld.ToString();

            return internalFolderName == hd || internalFolderName == sd || internalFolderName == ld;
        }
        private static string CleanPath(string path)
        {
            string[] folderStructure = path.Split('/');
            string updatedPath = string.Empty;

            for (int i = 0; i < folderStructure.Length; i++)
            {
                if (IsVariantFolder(folderStructure[i]))
                    continue;

                // Variant segments are dropped entirely, so "UI/HD/coin" becomes "UI/coin".
                updatedPath += i == folderStructure.Length - 1 ? folderStructure[i] : folderStructure[i] + "/";
            }
            return updatedPath;
        }
        #endregion

        #region public
        public static Sprite LoadSprite(string path, bool dirtyPath = false)
        {
            // With dirtyPath set, existing tier folders are removed first. For example, "SD/coin"
            // on an hd screen becomes "coin" and then "HD/coin" rather than "SD/HD/coin".
            string internalPath = !dirtyPath ? path : CleanPath(path);
            string resolvedPath;
            switch (currentResolution)
            {
                case ApplicationResolution.hd:
                case ApplicationResolution.sd:
                case ApplicationResolution.ld:
                    resolvedPath = GetLocation(internalPath, currentResolution);
                    break;
                default:
                    resolvedPath = internalPath;
                    break;
            }

            // Resources.Load returns null when nothing exists at the resolved path. A tier folder
            // missing the sprite therefore yields null and does not fall back to the untiered
            // path.
            Sprite sprite = Resources.Load<Sprite>(resolvedPath);
            return sprite;
        }
        /// <summary>
        /// Heights above 1136 select hd, heights from 569 to 1136 select sd, and heights of 568 or
        /// less select ld. For example, a 1334-pixel-high screen gets hd with scaleFactor 1.
        /// </summary>
        public void SetResolutionVariant()
        {
            // iPhone Regular Aspect Ratio: 1.77 attempt at determining hi-def assets is H > 1136
            if (Screen.height > 1136)
            {
                currentResolution = ApplicationResolution.hd;
                scaleFactor = 1.0f;
                // inverseScaleFactor runs opposite to scaleFactor: 0.25, 0.5 and 1.0 for hd, sd
                // and ld, while scaleFactor is 1.0, 0.5 and 0.25.
                inverseScaleFactor = 0.25f;
            }
            else if (Screen.height > 568)
            {
                currentResolution = ApplicationResolution.sd;
                scaleFactor = 0.5f;
                inverseScaleFactor = scaleFactor;
            }
            else
            {
                currentResolution = ApplicationResolution.ld;
                scaleFactor = 0.25f;
                inverseScaleFactor = 1.0f;
            }
        }
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Runs the same tier selection as SetResolutionVariant when the component starts, so
        /// LoadSprite uses a tier without an explicit call.
        /// </summary>
        private void Start()
        {
            // iPhone Regular Aspect Ratio: 1.77 attempt at determining hi-def assets is H > 1136
            if (Screen.height > 1136)
            {
                currentResolution = ApplicationResolution.hd;
                scaleFactor = 1.0f;
                inverseScaleFactor = 0.25f;
            }
            else if (Screen.height > 568)
            {
                currentResolution = ApplicationResolution.sd;
                scaleFactor = 0.5f;
                inverseScaleFactor = scaleFactor;
            }
            else
            {
                currentResolution = ApplicationResolution.ld;
                scaleFactor = 0.25f;
                inverseScaleFactor = 1.0f;
            }


        }
        #endregion
    }

}
