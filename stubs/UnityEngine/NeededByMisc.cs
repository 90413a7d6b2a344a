// Stand-in for Unity's engine: the engine types the misc SDK stand-ins (I2 Localize) need before the engine
// helper's fuller versions land; the lead reconciles them at merge.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
