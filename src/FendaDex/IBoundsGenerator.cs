using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Gives the world box a camera may show (CameraController reads it from its own object).
    /// </summary>
    public interface IBoundsGenerator
    {
        Bounds GetBoundBox();
    }
}
