// Stand-in for Unity's engine: 2D colliders as shapes with world bounds; there is no physics simulation.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>The world box of the shape (scaled, not rotated).</summary>
        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var size = LocalSize;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }

        internal virtual Vector2 LocalSize => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize => size;
    }
}
