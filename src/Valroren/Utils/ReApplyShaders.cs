/*
 * At Start or on ReapplyShaders, fills renderers with every active Renderer in the loaded scenes.
 */
using UnityEngine;

namespace Valroren.Utils {
  public class ReApplyShaders : MonoBehaviour
  {
    public Renderer[] renderers;
    public Material[] materials;
    public string[] shaders;

    public void ReapplyShaders()
    {
      renderers = FindObjectsOfType<Renderer>();
    }

    void Start()
    {
      ReapplyShaders();
    }
  }

}
