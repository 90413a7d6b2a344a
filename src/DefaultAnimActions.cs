using UnityEngine;
using FendaDex;

/// <summary>
/// Class that contains a list of default animation actions like Destroy himself or 
/// his parent
/// </summary>
public class DefaultAnimActions : MonoBehaviour
{
    public delegate void OnAnimationendedHandler();
    public event OnAnimationendedHandler OnAnimationEnded;

    /// <summary>
    /// Seconds that animationClipEnded stays set.
    /// </summary>
    public float timeToResetClipEndedFlag = 0.1f;

    public bool animationClipEnded { get; protected set; }

    /// <summary>
    /// Seconds since the last AnimationEnded; Update clears the flag once it reaches the threshold.
    /// </summary>
    private float timeCounter;

    #region Public methods

    public void DestroyParent()
    {
        Destroy(this.transform.parent.gameObject);
    }

    public void DestroyObject()
    {
        try
        {
            Destroy(this.gameObject);
        }
        catch (System.Exception)
        {
            Debug.LogWarning("[Default AnimationAction]: Object Already deleted");
        }
    }

    public void ClearEvents()
    {
        OnAnimationEnded = null;
    }

    /// <summary>
    /// Uses FenviZo, so the delay follows that timer's clock.
    /// </summary>
    public void DestroyDelayed(float delay)
    {
        FenviZo.RunWithDelay(delay, () =>
        {
            this.DestroyObject();
        });
    }

    public void DisableGameObject()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Meant to be called as an animation event at the end of a clip.
    /// </summary>
    public void AnimationEnded()
    {
        animationClipEnded = true;
        timeCounter = 0;

        if (OnAnimationEnded != null)
        {
            OnAnimationEnded();
        }
    }

    public void ResetClipEndedFlag()
    {
        animationClipEnded = false;
    }

    #endregion

    private void Update()
    {
        timeCounter += Time.deltaTime;
        if (animationClipEnded && timeCounter >= timeToResetClipEndedFlag)
        {
            animationClipEnded = false;
        }
    }

    /// <summary>
    /// Drops every subscriber on disable, so listeners must subscribe again after the object is
    /// re-enabled.
    /// </summary>
    private void OnDisable()
    {
        if (OnAnimationEnded != null)
        {
            foreach (OnAnimationendedHandler d in OnAnimationEnded.GetInvocationList())
            {
                OnAnimationEnded -= d;
            }
        }
    }
}
