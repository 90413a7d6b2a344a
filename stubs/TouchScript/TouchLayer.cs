// Stand-in for TouchScript (TouchScript.Layers): the touch layer components (a layer decides which objects get touches).
using UnityEngine;

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
    }

    /// <summary>The layer that takes every touch on the screen.</summary>
    public class FullscreenLayer : TouchLayer
    {
    }
}
