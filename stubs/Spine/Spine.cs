// Stand-in for the Spine runtime (Spine, Spine.Unity): only the types the vendored src/Spine interfaces name.
using UnityEngine;

namespace Spine
{
    public class AtlasPage
    {
    }

    public class Skeleton
    {
    }

    public class AnimationState
    {
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
    }

    public class MeshGenerator
    {
    }
}
