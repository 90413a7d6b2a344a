using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// Contract for a story content package that exposes its name; its chapter, character,
    /// background and changeable-object configs; an async operation for the changeable-object
    /// config; and a rating dialog prefab.
    /// </summary>
    public interface IStoryPackage
    {
        string GetPackageName();
        ChapterDLCConfig GetChapterDlcConfig();
        Fungus.CharacterPoolConfig GetCharacterPoolConfig();
        BGPieceList GetBGDlcConfig();
        MapElementConfigsList GetChangleableObjectDlcConfig();
        AsyncOperation GetChangeableObjectDlcConfigAsync();
        GameObject GetRatingDialogPrefab();
    }
}
