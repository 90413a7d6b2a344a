/*
 * Every frame, in edit mode too, sets the sprite's sorting order from a reference y position so
 * that lower objects draw in front. That position can be shifted by a fraction of the sprite's
 * half-height.
 */
using UnityEngine;

namespace FendaDex
{
    [ExecuteInEditMode]
    public class SortSpriteByYDistance : MonoBehaviour
    {
        /// <summary>
        /// A value of -1 shifts to the sprite's bottom edge and 1 to its top edge.
        /// </summary>
        [Range( -1, 1 )]
        public float yOffsetRelative;

        public bool updateOffset = true;
        public Transform positionReference;

        private SpriteRenderer spriteRenderer;
        private float yOffset;
        public float distanceMultiplier = 10f;

        private float GetCorrectedYPosition()
        {
            if (updateOffset)
            {
                var bounds = spriteRenderer.bounds;
                float yExtent = bounds.extents.y;
                yOffset = yExtent * yOffsetRelative;
            }
            
            float yPosition = positionReference.position.y;
            return yPosition + yOffset;
        }

        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();

            if (positionReference == null)
                positionReference = transform;

            float yExtent = spriteRenderer.bounds.extents.y;
            yOffset = yExtent * yOffsetRelative;
        }

        void Update()
        {
            // For example, y 2.35 with offset 0 and multiplier 10 gives 23.5, truncated to 23, so
            // the order is -23; y -1 gives order 10.
            spriteRenderer.sortingOrder = -( int )( GetCorrectedYPosition() * distanceMultiplier );
        }
    }
}
