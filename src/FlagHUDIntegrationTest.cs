/*
 * Checks that each tested HUD group can be forced to show on the POPUP canvas layer. Each group's
 * check is staggered by hudTestDelayBetween. After hudTestDelay, a check fails the test if its
 * group is not shown. A pass is scheduled for after all the checks.
 */
using UnityEngine;
using FendaDex;
using Valroren.HUD;
using System.Collections.Generic;
using Valroren.ScreenFlow;

[IntegrationTest.DynamicTest("FlagHUDIntegrationTest")]
[IntegrationTest.Timeout(20f)]
public class FlagHUDIntegrationTest : BasicHUDIntegrationSetup
{
    /// <summary>
    /// This is a separate field from the base class's private list of the same name.
    /// </summary>
    private List<string> testedGroups = new List<string> { "TopBar", "MapBottomHUD" };

    public float complexTestStartDelay = 1.0f;

    public float hudTestDelay = 1.0f;

    public float hudTestDelayBetween = 0.5f;

    public float floatingPointError = 0.001f;

    private float _totalTime;
    private HUDController _hudController;

    public override void PerformComplexHUDTest()
    {
        _hudController = HUDController.instance;

        // With the defaults, the groups start at 1.0 and 1.5 seconds and are checked at 2.0 and
        // 2.5 seconds. After the loop, complexTestStartDelay is 2.0 and _totalTime is 2.0, so the
        // pass lands at 4.0 seconds. Calling this again would start from the already increased
        // delay.
        for (int i = 0; i < testedGroups.Count; i++)
        {
            var group = testedGroups[i];
            FenviZo.RunWithDelay(complexTestStartDelay, () =>
            {
                TestHUDGroup(group, hudTestDelay);
            });
            complexTestStartDelay += hudTestDelayBetween;
            _totalTime += hudTestDelay;
        }

        _totalTime += complexTestStartDelay;
        FenviZo.RunWithDelay(_totalTime, () =>
        {
            IntegrationTest.Pass(gameObject);
        });
    }

    private void TestHUDGroup(string group, float testDelay)
    {

        _hudController.SetDefaultHUDState(group, CanvasLayer.POPUP, true);

        FenviZo.RunWithDelay(testDelay, () =>
        {
            if (!_hudController.IsHUDGroupShown(group))
            {
                IntegrationTest.Fail(gameObject, "HUD NOT shown for " + group);
            }
        });
    }

}
