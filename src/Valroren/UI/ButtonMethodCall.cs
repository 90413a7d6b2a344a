using UnityEngine;
using UnityEngine.UI;

namespace Valroren.UI
{
    /// <summary>
    /// A button's click handler set up in the prefab rather than in code (Unity's persistent
    /// onClick call): a click sends methodName to the target GameObject, whose component with
    /// that public method runs it (e.g. SuggestionBoosterPopup.UseButtonAction).
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonMethodCall : MonoBehaviour
    {
        public GameObject target;
        public string methodName;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Call);
        }

        private void Call()
        {
            target.SendMessage(methodName, SendMessageOptions.RequireReceiver);
        }
    }
}
