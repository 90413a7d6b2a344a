// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the base of the UI components, the EventSystem and its input module.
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
}
