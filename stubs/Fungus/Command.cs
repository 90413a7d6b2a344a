// Stand-in for Fungus (the narrative flowchart engine): Command, the base of a flowchart step. There is no flowchart
// runner here: OnEnter runs only when called, and Continue (the step's "done") has nothing to hand on to.
using UnityEngine;

namespace Fungus
{
    public abstract class Command : MonoBehaviour
    {
        /// <summary>Runs the step.</summary>
        public virtual void OnEnter()
        {
        }

        /// <summary>The step's one-line description.</summary>
        public virtual string GetSummary()
        {
            return string.Empty;
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }

        /// <summary>Ends the step; without a flowchart no next step follows.</summary>
        public void Continue()
        {
        }
    }
}
