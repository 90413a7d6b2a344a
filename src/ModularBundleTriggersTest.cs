/*
 * Buttons that send fixed trigger id and value pairs to ModularBundleTriggers.ValidateTrigger and
 * show whether each pair is valid.
 */
using UnityEngine;
using UnityEngine.UI;
using ModularBundle;

using FendaDex;

public class ModularBundleTriggersTest : MonoBehaviour
{
    public Text triggerText;

    private void ValidateTriggerAndPopulateText(string triggerID, string valueAmount)
    {
        triggerText.text = "{0} trigger\n{1}";
        // Arguments are evaluated left to right, so the original triggerID is copied into the text
        // before ValidateTrigger can change it through ref.
        triggerText.text = string.Format(triggerText.text, triggerID, ModularBundleTriggers.ValidateTrigger(ref triggerID, ref valueAmount) ? "valid" : "invalid");
    }

    public void TestSC()
    {
        ValidateTriggerAndPopulateText("sclessthan", "1000");
    }

    public void TestDaysOut()
    {
        ValidateTriggerAndPopulateText("daysout", "2");

    }

    public void TestLoses()
    {
        ValidateTriggerAndPopulateText("consecutiveloses", "2");
    }

    public void TestBoosters()
    {
        ValidateTriggerAndPopulateText("boosterslessthan", "5");
    }
}
