using System.Collections.Generic;
using FendaDex.Persistence;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// The map's saved element states, one MapElementState per element id, kept in TPPlayerPrefs
    /// as one list under MAP_ELEMENTS_KEY. Each GetDB reads what is saved; an update made with
    /// persist false stays in this instance until CommitMapElements writes them all.
    /// </summary>
    public class MapDB : IMapDB
    {
        private const string MAP_ELEMENTS_KEY = "MapDB.MapElements";

        private readonly Dictionary<string, Persistence.MapElementState> mapElements = new Dictionary<string, Persistence.MapElementState>();

        public static MapDB GetDB()
        {
            return new MapDB();
        }

        private MapDB()
        {
            var saved = TPPlayerPrefs.Instance.Get<List<Persistence.MapElementState>>(MAP_ELEMENTS_KEY);
            if (saved == null)
            {
                return;
            }

            foreach (var element in saved)
            {
                if (element != null && !string.IsNullOrEmpty(element.ObjectId))
                {
                    mapElements[element.ObjectId] = element;
                }
            }
        }

        public void UpdateOrCreateMapElement(string objectId, string currentStateId, string optionId = null, bool persist = true)
        {
            Persistence.MapElementState element;
            if (!mapElements.TryGetValue(objectId, out element))
            {
                element = new Persistence.MapElementState { ObjectId = objectId };
                mapElements.Add(objectId, element);
            }

            element.CurrentStateId = currentStateId;
            element.OptionId = optionId;

            if (persist)
            {
                CommitMapElements();
            }
        }

        public void CommitMapElements()
        {
            TPPlayerPrefs.Instance.Set(MAP_ELEMENTS_KEY, new List<Persistence.MapElementState>(mapElements.Values));
        }

        /// <summary>
        /// Null when the element has no saved state.
        /// </summary>
        public Persistence.MapElementState FindMapElementByObjectId(string objectId)
        {
            Persistence.MapElementState element;
            return objectId != null && mapElements.TryGetValue(objectId, out element) ? element : null;
        }
    }
}
