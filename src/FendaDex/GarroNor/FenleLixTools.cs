/*
 * Creates, at most once per run, a persistent canvas from the FenleLixCanvas resource and a
 * persistent EventSystem with a StandaloneInputModule, both through the given instance manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FendaDex.GarroNor
{
    public static class FenleLixTools
    {
        private static GameObject tpCanvasInstance;

        public static void InstantiateTPCanvas(IInstanceManager instanceManager)
        {
            // The EventSystem is made only together with the canvas, so this guard also keeps a
            // second one from being created.
            if (tpCanvasInstance != null)
            {
                return;
            }

            var asset = Resources.Load("FenleLixCanvas") as GameObject;
            tpCanvasInstance = instanceManager.Instantiate(asset, null, false);
            instanceManager.DontDestroyOnLoad(tpCanvasInstance);

            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();
            instanceManager.DontDestroyOnLoad(eventSystem);
        }
    }
}
