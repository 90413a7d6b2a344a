/*
 * Edit-mode helper that previews a changeable object's state under this transform. Init stores a
 * per-package config and fetches the merged one from ChangeableObjectPool. It then sets the
 * position and starting state and calls UpdateState, which clears all children and instantiates
 * the chosen state's prefab. The pool must be loaded before Init, since FullConfig comes from it.
 */
using CityBuilding;
using UnityEngine;

namespace Valroren.CityBuilding
{
    [ExecuteInEditMode]
    public class ChangeableObjectSetupTool : MonoBehaviour
    {
	    public ChangeableObjectConfig Config;
	    
	    [HideInInspector]
        public ChangeableObjectConfig FullConfig;

        public string CurrentState;

        public void UpdateState()
        {
	        // The state is looked up in the merged config, so states added by any package can be
	        // previewed.
	        var testState = FullConfig.States.Find(state => state.stateId.Equals(CurrentState));

            //Remove old state
            int count = transform.GetChildCount();
            // Destroying from the last child down keeps the remaining indexes valid.
            for (int i = count - 1; i >= 0; --i)
            {
                var child = transform.GetChild(i);
                DestroyImmediate(child.gameObject);
            }
            
            // Children are already cleared at this point, so an invalid state leaves the tool
            // empty.
            if (testState == null)
            {
                Debug.LogError($"Invalid state! {Config.ObjId}:{CurrentState}");
                return;
            }

            if (testState.stateObj == null)
            {
                return;
            }

            var obj = Instantiate(testState.stateObj);
            // The world position is set before parenting, and assigning parent keeps that world
            // position.
            obj.transform.position = FullConfig.Position;
            obj.transform.parent = transform;
        }

        public void Init(ChangeableObjectConfig config)
        {
	        Config = config;
            FullConfig = ChangeableObjectPool.GetChangeableObject(config.ObjId);
            CurrentState = Config.InitialState;
            transform.position = config.Position;
            UpdateState();
        }
    }
}
