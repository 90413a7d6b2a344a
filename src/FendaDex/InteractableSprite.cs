/*
 * Base MonoBehaviour for sprites that react to taps and drags: subclasses override the empty
 * action hooks, while the base keeps a BoxCollider2D sized to the sprite at Start and again every
 * frame.
 */
using UnityEngine;

namespace FendaDex
{
    public class InteractableSprite : MonoBehaviour
    {
        public float arbitraryFactor = 0f;
        public bool userInteracting;
        public SpriteRenderer renderer;
        protected BoxCollider2D bCollider;

        public virtual void DraggedAction(Interaction interaction, Vector3 clickOffSet)
        {
        }

        public virtual void TapAction()
        {
        }
        
        public virtual void TouchEndAction()
        {
        }

        public bool drageable { get; protected set; }

        public void CorrectColliderBounds()
        {
            if (renderer == null)
            {
                renderer = GetComponent<SpriteRenderer>();
            }

            // Requires a BoxCollider2D on the renderer's GameObject, or the next line throws;
            // doubling the world-space half extents gives the full size.
            bCollider = renderer.GetComponent<BoxCollider2D>();
            bCollider.size = renderer.bounds.extents * 2f;
        }

        protected void Start()
        {
            drageable = true;

            this.CorrectColliderBounds();
        }

        private void Update()
        {
            if (bCollider != null && renderer != null)
            {
                // Collider size is in local units, so the world size is divided by the x scale: a
                // sprite 4 units wide at scale 2 gets a size of 2.
                Vector3 spriteExtents = renderer.bounds.extents * 2f * 1f / transform.lossyScale.x;
                bCollider.size = spriteExtents;
            }
        }
    }
}
