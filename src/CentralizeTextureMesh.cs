/*
 * Keeps this object offset by half its renderer's bounds, left by the x extent and up by the y
 * extent, and recomputes the offset in Start and in every Update, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CentralizeTextureMesh : MonoBehaviour
{
    private MeshRenderer meshRenderer;

    public void Centralize()
    {
        Vector3 newPosition = new Vector3();
        Vector3 parentScale = this.transform.lossyScale;

        // World-space extents are divided by the lossy scale. Example: an extent of 2 with scale 4
        // gives x = -0.5, and z stays 0.
        newPosition.x = -this.meshRenderer.bounds.extents.x * (1 / parentScale.x);
        newPosition.y = this.meshRenderer.bounds.extents.y * (1 / parentScale.y);
        this.transform.localPosition = newPosition;
    }

    private void Start()
    {
        this.meshRenderer = GetComponent<MeshRenderer>();
        this.Centralize();
    }

    private void Update()
    {
        this.Centralize();
    }
}
