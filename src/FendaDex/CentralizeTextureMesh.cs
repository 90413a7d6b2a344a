/*
 * Every frame, in edit mode too, sets the object's local position from its MeshRenderer's
 * half-extents, negative on x and positive on y.
 */
using UnityEngine;

namespace FendaDex
{
    [ExecuteInEditMode]
    public class CentralizeTextureMesh : MonoBehaviour
    {
        private MeshRenderer meshRenderer;

        public void Centralize()
        {
            Vector3 newPosition = new Vector3();
            Vector3 scale = transform.lossyScale;

            // Bounds extents are world-space half-sizes, so dividing by lossyScale removes the
            // object's own scale: an extent of 2 at scale 4 gives 0.5.
            newPosition.x = -( meshRenderer.bounds.extents.x * ( 1f / scale.x ) );
            newPosition.y = ( meshRenderer.bounds.extents.y * ( 1f / scale.y ) );

            transform.localPosition = newPosition;
        }

        void Start()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            Centralize();
        }

        void Update()
        {
            Centralize();
        }

    }
}
