/*
 * Contracts for city-building map data: element state stored by object id, a pool of element
 * configs found by unique id, persistence of per-element customization options and states with an
 * explicit commit step, and a read-only view of completed and active missions.
 */
using System.Collections.Generic;

namespace Valroren.CityBuilding
{
    public interface IMapDB
    {
        /// <summary>
        /// When persist is left out, it defaults to true.
        /// </summary>
        void UpdateOrCreateMapElement(string objectId, string currentStateId, string optionId, bool persist = true);
        void CommitMapElements();
        Persistence.MapElementState FindMapElementByObjectId(string objectId);
    }

    public interface IMapElementsPool
    {
        MapElementConfig GetMapElement(string uniqueId);
        List<MapElementConfig> GetAllMapElementConfigs();
        void AddMapElements(MapElementConfigsList mapElementConfigsList);
    }

    public interface IMapPersistence
    {
        void SetAvailableCustomizationOption(string mapElementObjId, string customizationOptionId, bool isAvailable);
        void SetBoughtCustomizationOption(string mapElementObjId, string customizationOptionId, bool isBought);
        List<string> GetAvailableCustomizationOptions(string mapElementId);
        List<string> GetBoughtCustomizationOptions(string mapElementObjId);
        void UpdateMapElementState(string objectId, string stateId, string optionId);
        Persistence.MapElementState GetMapElementStateByObjectId(string key);
        void CommitChanges();
    }

    public interface IMissionPersistence
    {
        List<int> GetCompletedMissions();
        List<Match3.MissionStatus> GetActiveMissions();
    }
}
