/*
 * On Awake, reassigns to each child mesh renderer's materials their shader, looked up again by
 * name; reading materials gives each renderer its own material instances.
 */
using UnityEngine;

namespace Valroren.Utils {
  public class ForceReloadMaterial : MonoBehaviour {
    private void Awake() {
      // Reload the shader
      MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

      foreach (MeshRenderer meshRenderer in meshRenderers) {
        foreach (Material mat in meshRenderer.materials) {
          string shaderName = mat.shader.name;
          Shader newShader = Shader.Find(shaderName);
          mat.shader = newShader;
        }
      }
    }
  }
}
