/*
 * Sets the object's uniform scale once, in Start, by comparing the screen height with
 * targetResolution, either proportionally or in three fixed steps.
 */
using UnityEngine;

namespace FendaDex
{
    public class AdjustScaleByResolution : MonoBehaviour
    {
        public bool linear = false;
        public int targetResolution = 2272;

        void Scale()
        {
            if (linear)
            {
                // Linear mode: a height of 1136 against 2272 gives a scale of 0.5.
                transform.localScale = Vector3.one * ( ( float )Screen.height / ( float )targetResolution );
            }
            else
            {
                // Step mode with 2272: a height above 1136 gives 0.25, above 568 gives 0.5, and
                // anything lower gives 1.
                if (Screen.height > ( targetResolution / 2f ))
                    this.transform.localScale = Vector3.one * 0.25f;
                else if (Screen.height > ( targetResolution / 4f ))
                    this.transform.localScale = Vector3.one * 0.5f;
                else
                    this.transform.localScale = Vector3.one;
            }
        }

        void Start()
        {
            Scale();
        }

    }
}
