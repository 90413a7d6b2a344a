// Stand-in for Unity's engine: Canvas, CanvasGroup, RectOffset and RectTransformUtility for the UI; no layout or drawing.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    // A canvas lives on a RectTransform, as in Unity.
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class RectOffset
    {
        public int left { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the rect's local space: through the camera when one is given (else the screen
        /// point is the world point, as for an overlay canvas), less the rect's position, divided by its scale.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            var offset = Quaternion.Inverse(rect.rotation) * (world - rect.position);
            var scale = rect.lossyScale;
            localPoint = new Vector2(scale.x == 0f ? 0f : offset.x / scale.x, scale.y == 0f ? 0f : offset.y / scale.y);
            return true;
        }
    }
}
