/*
 * Temporarily replaces Application.targetFrameRate and later puts the earlier value back.
 * SetFramerate and RestoreFramerate must alternate, with one change active at a time, and each
 * method asserts this through isActive.
 */
using FendaDex;
using UnityEngine;

namespace Valroren.Utils
{
    public class TempFramerateModifier
    {

        private const string MORE_THAN_ONE_MODIFIER_ERROR = "TempFramerateModifier: Applying more than one framerate modifier at the same time!";
        private const string TRYING_TO_RESTORE_AN_INACTIVE_MODIFIER_ERROR = "TempFramerateModifier: Trying to restore an inactive modifier!";

        private bool isActive;
        /// <summary>
        /// Unity reads -1 as the platform default. This value is restored if RestoreFramerate runs
        /// before any SetFramerate.
        /// </summary>
        private int previousFramerate = -1;

        public void SetFramerate(int target)
        {
            FenleLix.Assert(!isActive, MORE_THAN_ONE_MODIFIER_ERROR);

            // The current rate is saved before it is overwritten, so RestoreFramerate can put it
            // back.
            previousFramerate = Application.targetFrameRate;
            Application.targetFrameRate = target;
            isActive = true;
        }

        public void RestoreFramerate()
        {
            FenleLix.Assert(isActive, TRYING_TO_RESTORE_AN_INACTIVE_MODIFIER_ERROR);

            Application.targetFrameRate = previousFramerate;
            isActive = false;
        }
    }
}
