/*
 * Rebuilds the layout of this object and every child RectTransform immediately, at Start and on
 * demand, then forces all canvases to update so sizes are current this frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valroren.Utils {
   public class ForceRebuildUILayout : MonoBehaviour
   {
      void Start()
      {
         ForceRebuildLayout();
      }

      public void ForceRebuildLayout()
      {
         // force update layout of all rect transforms
         RectTransform[] rects = transform.GetComponentsInChildren<RectTransform>();

         for (int i = 0; i < rects.Length; i++)
         {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rects[i]);
         }

         Canvas.ForceUpdateCanvases();
      }
   }

}
