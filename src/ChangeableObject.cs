/*
 * Shows one of several prefab states at a time under this object and swaps between them,
 * optionally with out and in animations and particle effects. ChangeState decides whether the
 * current instance must first play its out animations. If so, it hands the switch to
 * FenviZo.RunWhenCondition with an AllAnimationsEnded check; if not, it calls NextState at once.
 * NextState destroys the old instance, instantiates the new prefab as a child, plays in animations
 * and then effects, and records the state id. Every step works through the private currentStateObj
 * field.
 */
using System;
using System.Collections.Generic;
using Valroren.MapAnimations;
using FendaDex;
using UnityEngine;

/// <summary>
/// One selectable state. stateId is matched against requested ids, stateObj may be null to show
/// nothing, and a non-null changeFx takes precedence over the object's own changeFx.
/// </summary>
[Serializable]
public class ChangeState
{
    public string stateId;
    public GameObject stateObj;
    public GameObject changeFx;
}

[ExecuteInEditMode]
public class ChangeableObject : MonoBehaviour
{
    [UniqueIdentifier]
    public string uniqueId;
    public GameObject changeFx;
    public List<ChangeState> knownStates;
    public string currentState;
    public int initialState;
    /// <summary>
    /// Holds the live instance of the current state's prefab, not the prefab itself. It is null
    /// before the first change and while the current state has no prefab.
    /// </summary>
    private GameObject currentStateObj;

    private void DestroyStateObj()
    {
        // DestroyImmediate removes the instance at once, which also works in edit mode, where
        // Destroy cannot be used.
        DestroyImmediate(currentStateObj, true);
    }

    /// <summary>
    /// The callback runs only after NextState, so the new instance already exists when it fires. If
    /// an out animation plays, both are deferred.
    /// </summary>
    public void ChangeState(ChangeState newState, bool showFx = true, Action callback = null)
    {
        Action changeStateCallback = (() =>
        {
            NextState(newState, showFx);
            if (callback != null)
            {
                callback();
            }
        });

        // Out animations are considered only when something is shown and effects are wanted. With
        // showFx false the switch is immediate.
        bool animateOut = currentStateObj != null;
        if(animateOut && showFx)
        {
            StateAnimationController stateAnim = currentStateObj.GetComponent<StateAnimationController>();
            bool hasOutAnimation = stateAnim != null && stateAnim.hasOutAnimations;
            if (hasOutAnimation)
            {
                Action stopAnimCalback = () => changeStateCallback();
                ConditionCheckCallback animCheckCallback = new ConditionCheckCallback(() => stateAnim.AllAnimationsEnded());
                stateAnim.StateTransitionOut();
                FenviZo.RunWhenCondition(animCheckCallback, stopAnimCalback);
                // Returning here keeps changeStateCallback from also running synchronously below.
                return;
            }
        }

        changeStateCallback();
    }

    private void NextState(ChangeState newState, bool showFx)
    {
        
        if (currentStateObj != null)
        {
            DestroyStateObj();
        }

        //Instantiate the new stateObj as a child of this changeableObject and match the position
        currentStateObj = newState.stateObj;
        if (currentStateObj != null)
        {
            // SetParent keeps the world position by default, so localPosition is reset afterwards
            // to put the instance exactly on this object.
            currentStateObj = Instantiate(currentStateObj);
            currentStateObj.transform.SetParent(transform);
            currentStateObj.transform.localPosition = Vector3.zero;
        }


        if(showFx)
        {
            StateAnimationController stateAnim = null;
            if(currentStateObj != null)
            {
                stateAnim = currentStateObj.GetComponent<StateAnimationController>();
            }

            if(stateAnim != null)
            {
                stateAnim.Init();
                // Init and the in-start state run whenever a controller exists, even if it has no
                // in animations.
                stateAnim.ApplyInAnimationStartState();
            }

            var hasAnimation = stateAnim != null && stateAnim.hasInAnimations;
            if(hasAnimation)
            {
                
                    
                stateAnim.StateTransitionIn();
                // Particle effects wait for the in animations instead of playing over them.
                FenviZo.RunWhenCondition(stateAnim.AllAnimationsEnded, () =>
                {
                    PlayParticleFx(newState);
                });
                
            }
            else
            {
                PlayParticleFx(newState);
            }
        }

        // This is set at the end of NextState, so during an out animation currentState still
        // reports the old id. It is updated even when showFx is false.
        currentState = newState.stateId;
    }

    private void PlayParticleFx(ChangeState state)
    {
        // The state's own effect wins. If neither is set, no effect and no sound play.
        var hasStateFx = state.changeFx != null;
        var hasFx = changeFx != null;
        if (hasStateFx)
        {
            PlayStateInFx(state.changeFx);
        }
        else if (hasFx)
        {
            PlayStateInFx(changeFx);
        }
    }

    private void PlayStateInFx(GameObject fx)
    {
        TalriDor.Audio.PlaySound("sfx_task_done_map_transform");
        var go = TalriDor.InstanceManager.Instantiate(fx);
        // The effect is positioned at this object's world position but is not parented to it.
        go.transform.position = transform.position;
    }


}
