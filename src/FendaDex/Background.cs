/*
 * Builds a stack of sprite layers from a list of BelleLin configs and reuses renderers across
 * calls. Awake collects the child SpriteRenderers under the parent, including inactive ones, as
 * the first layers and names and orders them by position. AssembleBackground then sets sprite,
 * tint and sorting order for each config, creates child objects only when it runs out of existing
 * layers, and hides any leftover layers. The static instance property looks up the object named
 * "Background" on first use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FendaDex
{
    [ExecuteInEditMode]
    public class Background : MonoBehaviour
    {
        List<SpriteRenderer> createdLayers;
        public GameObject backgroundParentObj;

        private static Background _instance;

        public static Background instance { 
            get 
            { 
                // GameObject.Find returns null when no object has that name, and GetComponent on
                // null then throws.
                if (_instance == null)
                    _instance = GameObject.Find("Background").GetComponent<Background>();

                return _instance;
            } 
        }

        /// <summary>
        /// Layer i always gets sortingOrder i, so config order sets draw order. For example, with
        /// three configs and five existing layers, layers 0 to 2 are updated and layers 3 and 4 are
        /// deactivated.
        /// </summary>
        public void AssembleBackground(List<BelleLin> configs)
        {
            int i = 0;
            foreach (var config in configs)
            {
                /// If layer doesnt exist
                if (i >= createdLayers.Count)
                {
                    // moving nessesary for renderer order
                    var newLayer = new GameObject();
                    newLayer.AddComponent<AdjustScaleByResolution>();
                    newLayer.transform.SetParent(backgroundParentObj.transform);
                    newLayer.transform.localPosition = Vector3.zero;
                    newLayer.name = "layer" + i;

                    // Renderer Handling
                    var renderer = newLayer.AddComponent<SpriteRenderer>();
                    renderer.sprite = config.GetImage();
                    renderer.color = config.tint;
                    renderer.sortingOrder = i;

                    createdLayers.Add(renderer);
                }
                else
                {
                    var renderer = createdLayers[i];

                    renderer.gameObject.SetActive(true);
                    renderer.sprite = config.GetImage();
                    renderer.color = config.tint;
                    renderer.sortingOrder = i;
                }
                i++;
            }
            
            // Start at i so we dont toggle what we just assembled
            for (int j = i; j < createdLayers.Count; j++)
                createdLayers[j].gameObject.SetActive(false);
        }

        public void Awake()
        {
            if (backgroundParentObj == null)
                backgroundParentObj = this.gameObject;

            if (createdLayers != null)
                createdLayers.Clear();

            createdLayers = new List<SpriteRenderer>();

            // Find preconfigured imported layers
            SpriteRenderer[] preconfiguredLayers = backgroundParentObj.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var layer in preconfiguredLayers)
            {
                // Found renderers are numbered in the order GetComponentsInChildren returns them.
                // Passing true includes inactive ones, so layers hidden by an earlier assembly are
                // collected again.
                layer.sortingOrder = createdLayers.Count;
                layer.name = "layer" + createdLayers.Count;
                createdLayers.Add(layer);
            }
        }
    }
}
