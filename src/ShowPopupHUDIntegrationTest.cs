/*
 * Checks whether the HUD shows or hides when popups open. After complexTestStartDelay, the
 * hiddenHUD setting picks one of two paths. One opens the mission tablet popup and expects the HUD
 * visible, with the top bar drawn above the modal. The other opens the pre-game popup and expects
 * the HUD hidden. Optionally it stacks a not-enough-booster popup and expects the HUD still
 * hidden. Each path checks after hudTestDelay and then closes the popups it opened.
 */
using UnityEngine;
using FendaDex;
using Valroren.HUD;
using Valroren.ScreenFlow;
using Match3;

[IntegrationTest.DynamicTest("ShowPopupHUDIntegrationTest")]
[IntegrationTest.Timeout(10f)]
public class ShowPopupHUDIntegrationTest : BasicHUDIntegrationSetup
{

    public float complexTestStartDelay = 1.0f;

    public float hudTestDelay = 1.0f;

    [Tooltip("False means top bar will be shown")]
    public bool hiddenHUD = false;

    public bool showSecondPopup = false;

    public override void PerformComplexHUDTest()
    {

        FenviZo.RunWithDelay(complexTestStartDelay, () =>
        {

            if (hiddenHUD)
            {
                TestHUDHidden();
            }
            else
            {
                TestHUDShown();
            }

            
        });
    }

    void TestHUDShown()
    {
        var popup = MapScreenFlowController.instance.ShowMissionTabletPopup();

        FenviZo.RunWithDelay(hudTestDelay, () =>
        {
            if (IsHUDVisible())
            {
                if (IsTopBarOverModal())
                {
                    IntegrationTest.Pass(gameObject);
                }
                else
                {
                    IntegrationTest.Fail(gameObject, "HUD Top Bar IS NOT on top of modal!");
                }
            }
            else
            {
                IntegrationTest.Fail(gameObject, "HUD is NOT SHOWN when it SHOULD be!");
            }
            
            // The popup is hidden immediately whatever the outcome, so it does not stay open after
            // the test.
            popup.Hide(0f, true);

        });
    }

    void TestHUDHidden()
    {
        var popup = PreGameScreenFlow.instance.ShowPreGamePopup();

        FenviZo.RunWithDelay(hudTestDelay, () =>
        {
            if (IsHUDVisible())
            {
                IntegrationTest.Fail(gameObject, "HUD is SHOWN when it SHOULD NOT be!");
                PreGameScreenFlow.instance.HidePreGame();
            }
            else if (showSecondPopup)
            {
                // In this branch the pre-game popup stays open, and TestSecondPopup reports the
                // result and closes both popups.
                TestSecondPopup(ref popup);
            }
            else
            {
                IntegrationTest.Pass(gameObject);
                PreGameScreenFlow.instance.HidePreGame();
            }

        });
    }

    void TestSecondPopup(ref PreGamePopup preGamePopup)
    {
        // Lambdas cannot capture ref parameters, so the popup is copied to a local that the
        // delayed callback closes.
        var auxPopup = preGamePopup;

        var popup = PreGameScreenFlow.instance.ShowNotEnoughBoosterPopup(BoosterInfo.PreGameBoosters.LINE_AREA, null, null, PreGameContext.PreGame);

        FenviZo.RunWithDelay(hudTestDelay, () =>
        {
            if (IsHUDVisible())
            {
                IntegrationTest.Fail(gameObject, "HUD is SHOWN when it SHOULD NOT be!");
            }
            else
            {
                IntegrationTest.Pass(gameObject);
            }

            popup.Hide();
            auxPopup.Hide();

        });


    }

    /// <summary>
    /// Both groups must be shown for the HUD to count as visible. If only one is shown it counts as
    /// hidden, so a hidden-HUD check passes when either group is hidden.
    /// </summary>
    bool IsHUDVisible()
    {

        var topBarShown = HUDController.instance.IsHUDGroupShown("TopBar");
        var bottomBarShown = HUDController.instance.IsHUDGroupShown("MapBottomHUD");

        return topBarShown && bottomBarShown;
    }

    /// <summary>
    /// The top bar must be a direct child of the POPUP canvas and its last sibling, because Unity
    /// UI draws later siblings on top. For example, with 4 children the top bar must be at index 3.
    /// </summary>
    bool IsTopBarOverModal()
    {
        var topBar = HUDController.instance.GetInstantiatedElement("TopBar").gameObject;
        var popup = ScreenManager.instance.GetCanvas(CanvasLayer.POPUP).gameObject;

        if (!topBar.transform.parent.gameObject.Equals(popup))
            return false;

        var popupChilds = popup.transform.childCount;

        if (topBar.transform.GetSiblingIndex() != popupChilds - 1)
            return false;

        return true;


    }
}
