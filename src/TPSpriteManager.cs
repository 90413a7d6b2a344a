/*
 * Loads sprites from Resources, inserting a resolution folder chosen from the screen height just
 * before the file name. Start and SetResolutionVariant both set the static resolution and scale
 * factors: heights above 1136 pick hd, heights above 568 pick sd, and all others pick ld. Until
 * one of them runs, currentResolution is general and paths are used unchanged. CleanPath strips
 * hd, sd and ld folders from a path so that it can be rebuilt for the current variant.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteManagerEntry
{
    public string filePath;
}

public class TPSpriteManager : MonoBehaviour
{
    public static ApplicationResolution currentResolution = ApplicationResolution.general;
    /// <summary>
    /// Only these two methods set it; it is 0 until Start or SetResolutionVariant runs.
    /// </summary>
    public static float scaleFactor { get; private set; }
    public static float inverseScaleFactor;

    private static string GetLocation(string path, ApplicationResolution variant)
    {
        // Puts the upper-cased variant folder before the last segment. Example: "UI/Icons/star"
        // with sd gives "UI/Icons/SD/star", and "star" alone gives "SD/star".
        string[] stringParts = path.Split('/');
        string newStr = string.Empty;
        string variantString = variant.ToString().ToUpper() + "/";

        for (int i = 0; i < stringParts.Length; i++)
        {
            if (i == stringParts.Length - 1)
            {
                newStr += variantString + stringParts[i];
            }
            else
            {
                newStr += stringParts[i] + "/";
            }
        }

        return newStr;
    }

    private static bool IsVariantFolder(string folderName)
    {
        // Lowering the name makes the match case-insensitive, so "HD" matches too, while "general"
        // never counts as a variant folder.
        string lower = folderName.ToLower();
        return lower == ApplicationResolution.hd.ToString() 
            || lower == ApplicationResolution.sd.ToString() 
            || lower == ApplicationResolution.ld.ToString();
    }

    private static string CleanPath(string path)
    {
        string[] stringParts = path.Split('/');
        string newStr = string.Empty;

        // Drops every segment that names a variant. Example: "UI/SD/star" gives "UI/star".
        for (int i = 0; i < stringParts.Length; i++)
        {
            if (IsVariantFolder(stringParts[i]))
            {
                continue;
            }

            if (i == stringParts.Length - 1)
            {
                newStr += stringParts[i];
            }
            else
            {
                newStr += stringParts[i] + "/";
            }
        }

        return newStr;
    }

    /// <summary>
    /// This method should be used for load sprites without knowing the resolution.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static Sprite LoadSprite(string path, bool dirtyPath = false)
    {
        // Cleaning first keeps a path that already names a variant from getting a second variant
        // folder.
        if (dirtyPath)
        {
            path = CleanPath(path);
        }

        string finalPath;

        switch (currentResolution)
        {
            case ApplicationResolution.hd:
            case ApplicationResolution.sd:
            case ApplicationResolution.ld:
                finalPath = GetLocation(path, currentResolution);
                break;
            default:
                finalPath = path;
                break;
        }

        // Resources.Load returns null when nothing at the final path loads as a Sprite.
        Sprite sprite = Resources.Load<Sprite>(finalPath);

        return sprite;
    }

    public void SetResolutionVariant()
    {
        // The tests are strictly greater than. Example: height 1334 gives hd with scale 1 and
        // inverse 0.25; exactly 1136 gives sd with 0.5 and 0.5; exactly 568 gives ld with 0.25 and
        // 1.
        if (Screen.height > 1136)
        {
            currentResolution = ApplicationResolution.hd;
            scaleFactor = 1;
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
            inverseScaleFactor = 1;
        }
    }

    void Start()
    {
        // Repeats SetResolutionVariant's branches, so changing a threshold or factor means editing
        // both places.
        if (Screen.height > 1136)
        {
            currentResolution = ApplicationResolution.hd;
            scaleFactor = 1;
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
            inverseScaleFactor = 1;
        }
    }

    public enum ApplicationResolution
    {
        hd,
        sd,
        ld,
        /// <summary>
        /// The starting value, under which LoadSprite uses paths unchanged.
        /// </summary>
        general 
    }
}
