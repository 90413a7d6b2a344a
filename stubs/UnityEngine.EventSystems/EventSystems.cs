// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the base of the UI components, the EventSystem and its input module,
// and the pointer press and release handlers (there is no pointer input here: a test sends the event to the handler).
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components, with Unity's overridable Start.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
    }

    public class StandaloneInputModule : UIBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
