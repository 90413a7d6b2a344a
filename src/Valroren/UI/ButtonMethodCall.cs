using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valroren.UI
{
    /// <summary>
    /// A button's handlers set up in the prefab rather than in code (Unity's persistent calls):
    /// a click sends methodName to the target GameObject, whose component with that public method
    /// runs it (e.g. SuggestionBoosterPopup.UseButtonAction), with argument where the method takes
    /// one; a press and a release of the pointer (Unity's event trigger) send pressMethodName and
    /// releaseMethodName the same way. A name left empty sends nothing.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonMethodCall : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public GameObject target;
        public string methodName;
        public string argument;
        public string pressMethodName;
        public string releaseMethodName;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => Call(methodName));
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Call(pressMethodName);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Call(releaseMethodName);
        }

        private void Call(string method)
        {
            if (!string.IsNullOrEmpty(method))
            {
                target.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
            }
        }
    }
}
