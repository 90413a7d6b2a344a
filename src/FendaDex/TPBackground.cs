/*
 * Builds a stacked sprite background from a list of layer configs and reuses layer objects between
 * calls. Awake adopts any SpriteRenderers already under the parent as the first layers, numbering
 * and naming them in order. AssembleBackground then gives each config one layer, creating new
 * layers as needed, and hides the layers left over. The static instance looks up an object named
 * Background on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FendaDex
{
    [ExecuteInEditMode]
    public class TPBackground : MonoBehaviour
    {
        public GameObject backgroundParentObj;
        private List<SpriteRenderer> createdLayers;

        private static TPBackground _instance;
        public static TPBackground instance {
            get{
                if(_instance == null)
                    _instance = GameObject.Find("Background").GetComponent<TPBackground>();
                return _instance;
            }
        }

        /// <summary>
        /// Needs Awake to have run so that createdLayers exists. With 3 layers and 5 configs,
        /// layers 0-2 are updated and layers 3-4 are created; a later call with 2 configs updates
        /// 0-1 and disables 2-4.
        /// </summary>
        public void AssembleBackground (List<TPBackgroundLayerConfig> configs) {

            int i = 0;
            foreach (TPBackgroundLayerConfig config in configs) {
                if (i >= createdLayers.Count) {
                    var layerObj = new GameObject ();
                    // New layers get resolution-based scaling, which is applied when that
                    // component starts.
                    layerObj.AddComponent<AdjustScaleByResolution> ();
                    layerObj.transform.SetParent (backgroundParentObj.transform);
                    layerObj.transform.localPosition = Vector3.zero;
                    layerObj.name = "layer" + i;
                    var spriteRenderer = layerObj.AddComponent<SpriteRenderer> ();
                    spriteRenderer.sprite = config.GetImage ();
                    spriteRenderer.color = config.tint;
                    spriteRenderer.sortingOrder = i;
                    createdLayers.Add (spriteRenderer);
                } else {
                    var spriteRenderer = createdLayers[i];
                    spriteRenderer.gameObject.SetActive (true);
                    spriteRenderer.sprite = config.GetImage ();
                    spriteRenderer.color = config.tint;
                    spriteRenderer.sortingOrder = i;
                }

                i++;
            }

            for (int j = i; j < createdLayers.Count; j++) {
                createdLayers[j].gameObject.SetActive (false);
            }
        }

        public void Awake () {
            if(backgroundParentObj == null)
                backgroundParentObj = this.gameObject;

            if (createdLayers != null) {
                createdLayers.Clear ();
            }

            createdLayers = new List<SpriteRenderer> ();

            // Passing true includes inactive children, so layers hidden by an earlier assembly are
            // adopted too.
            var parentsChildren = backgroundParentObj.GetComponentsInChildren<SpriteRenderer> (true);
            foreach (var child in parentsChildren) {
                child.sortingOrder = createdLayers.Count;
                child.name = "layer" + createdLayers.Count;
                createdLayers.Add (child);
            }
        }


    }


}
