/*
 * Runs a two-step HUD unlock sequence for integration tests and then hands over to
 * PerformComplexHUDTest, which subclasses override. After startupDelay seconds it forces the HUD
 * unlocked, and after baseStateDelay more seconds it applies isHUDUnlocked.
 */
using System.Collections.Generic;
using Valroren.HUD;
using Match3;
using UnityEngine;
using FendaDex;

public class BasicHUDIntegrationSetup : MonoBehaviour, IComplexHUDTest
{
    private List<string> testedGroups = new List<string> { "TopBar", "MapBottomHUD" };

    [Tooltip("First state HUD will assume")]
    public bool startupState = true;

    [Tooltip("Second state HUD will assume. Used as a base for complex tests")]
    public bool baseState = true;

    public bool isHUDUnlocked;

    public float startupDelay = 3.0f;

    public float baseStateDelay = 1.0f;

    void Start()
    {

        FenviZo.RunWithDelay(startupDelay, () =>
        {
            PlayerStatus.SetIsHUDUnlocked(true);

            // This is nested inside the first delay, so the forced unlock always comes before the
            // configured state is applied.
            FenviZo.RunWithDelay(baseStateDelay, () =>
            {
                PlayerStatus.SetIsHUDUnlocked(isHUDUnlocked);

                PerformComplexHUDTest();
            });
        });

        
    }

    public virtual void PerformComplexHUDTest()
    {
        Debug.Log("NO COMPLEX TEST RUNNING");
    }

}
