/*
 * Drives the debug canvas and its QA screen, the localisation scripts, prefab-based integration
 * tests and the DOTween init prefab inside the one shared game, which the constructor starts. The
 * canvas helpers build a fresh canvas through InstantiateTPCanvas and look log lines up among the
 * 200 named Log slots, so the assertions hold even when the game logs other lines in the same
 * frame. Tests that change Debug.isDebugBuild, the frame time or DOTween settings read the old
 * value first and set it back before they end, because later tests run in the same statics.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FendaDex;
using FendaDex.GarroNor;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The debug tools: the FenleLix debug canvas (log history, panels, performance overlay), the QA screen on it,
    // the language scripts, the in-game integration tests and the DOTween set-up.
    public class DebugToolsTests
    {
        public DebugToolsTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test; only the
            // first call starts the game.
            GameWorld.Start();
        }

        // The shared game starts with debugTools off; this is the call start-up makes when the flag is on.
        static FenleLixUI DebugCanvas()
        {
            // The frame lets the new canvas run its start-up code before FindObjectOfType looks
            // for its FenleLixUI.
            FenleLixTools.InstantiateTPCanvas(TalriDor.InstanceManager);
            Engine.Frame();
            return Object.FindObjectOfType<FenleLixUI>();
        }

        static string Slot(FenleLixUI ui, int index)
        {
            return ui.TextContainer.transform.Find("Log" + index).GetComponent<Text>().text;
        }

        // The game may log in the same frame, so a line is looked up among the slots (Log199 is the newest).
        static int SlotOf(FenleLixUI ui, string line)
        {
            // LastOrDefault with -1 gives the highest slot containing the line, or -1 when none
            // does; a line found in Log150 and Log198 gives 198.
            return Enumerable.Range(0, 200).LastOrDefault(i => Slot(ui, i).Contains(line), -1);
        }

        [Fact]
        public void DebugCanvasShowsTheNewestLogsItsPanelsAndTheFrameRate()
        {
            bool debugBuild = Debug.isDebugBuild;
            // Plain logs reach the history only when this flag is on (the filter test below checks
            // that), so it is raised here and restored once the frame-rate checks are done.
            Debug.isDebugBuild = true;
            var ui = DebugCanvas();
            Assert.NotNull(ui);

            GameWorld.Press(ui, "DebugCanvas/Menu/ShowLogs");
            FenleLix.Log("dbgt first line");
            FenleLix.Log("dbgt second line");
            Engine.Frame();
            Assert.True(SlotOf(ui, "dbgt second line") > SlotOf(ui, "dbgt first line"));
            // Newer lines take higher slots, so both fresh lines sit near Log199; requiring a slot
            // above 150 still leaves room for other lines the game logs in that frame.
            Assert.True(SlotOf(ui, "dbgt first line") > 150);

            GameWorld.Press(ui, "DebugCanvas/Menu/ShowBuildInfo");
            Assert.True(ui.BuildInfoScroll.gameObject.activeSelf);
            Assert.False(ui.LogsScroll.gameObject.activeSelf);
            // Build info swaps the visible scroll and shows TPBuildInfo's text; ShowLogs is
            // pressed again so the logs are up for the rest of the test.
            Assert.Equal(TPBuildInfo.GetBuildInfo().ToString(), ui.BuildInfoText.text);
            GameWorld.Press(ui, "DebugCanvas/Menu/ShowLogs");

            float frameTime = Engine.FrameDeltaTime;
            Engine.FrameDeltaTime = 0.01f;
            // At a fixed 0.01 s per frame over 100 frames the overlay should read about 100 fps
            // and 10.0 ms; the ranges 95–105 and 9.5–10.5 leave slack around those values.
            Engine.RunFrames(100);
            Engine.FrameDeltaTime = frameTime;
            var fps = ui.DebugCanvas.transform.Find("Performance/Fps").GetComponent<Text>().text;
            var match = Regex.Match(fps, @"^(\d+) fps \((\d+\.\d) ms\)$");
            Assert.True(match.Success, fps);
            Assert.InRange(int.Parse(match.Groups[1].Value), 95, 105);
            // The pattern demands a dot before the decimal digit, so the value is parsed with the
            // invariant culture whatever the machine's culture is.
            Assert.InRange(double.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), 9.5, 10.5);
            Debug.isDebugBuild = debugBuild;

            // Holding the Debug button over two seconds hides the canvas; the next test makes a new one.
            var button = ui.DebugCanvas.transform.Find("DebugButton");
            // Down and up are sent straight to the handlers with a real 2.1 s sleep in between, so
            // the hold lasts over two seconds of wall time and the test takes at least that long.
            button.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData(null));
            Thread.Sleep(2100);
            button.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData(null));
            Assert.False(ui.DebugCanvas.gameObject.activeSelf);
            Object.Destroy(ui.gameObject);
            Engine.Frame();
        }

        [Fact]
        public void LogFilterKeepsPlainLogsOnlyInDevelopmentBuildsErrorsAlwaysInRedAndClearEmptiesEverySlot()
        {
            bool debugBuild = Debug.isDebugBuild;
            var ui = DebugCanvas();
            GameWorld.Press(ui, "DebugCanvas/Menu/ShowLogs");

            // With the flag off only the error may reach the history: its slot must carry the
            // colour code, while the plain log and the warning must be absent.
            Debug.isDebugBuild = false;
            FenleLix.Log("dbgt release log");
            FenleLix.LogWarning("dbgt release warning");
            FenleLix.LogError("dbgt release error");
            Engine.Frame();
            // A missing error makes SlotOf return -1, and looking up Log-1 then throws, so this
            // line also fails when the error was filtered out.
            Assert.Contains("#ff0000ff", Slot(ui, SlotOf(ui, "dbgt release error")));
            Assert.Equal(-1, SlotOf(ui, "dbgt release log"));
            Assert.Equal(-1, SlotOf(ui, "dbgt release warning"));

            Debug.isDebugBuild = true;
            FenleLix.LogWarning("dbgt dev warning");
            Engine.Frame();
            Assert.NotEqual(-1, SlotOf(ui, "dbgt dev warning"));

            GameWorld.Press(ui, "DebugCanvas/Menu/ClearLogs");
            // Clear must blank all 200 slots; afterwards one new line lands in a high slot while
            // Log0, the oldest, stays empty.
            Assert.All(Enumerable.Range(0, 200), i => Assert.Equal(string.Empty, Slot(ui, i)));
            FenleLix.Log("dbgt after clear");
            Engine.Frame();
            Assert.NotEqual(-1, SlotOf(ui, "dbgt after clear"));
            Assert.Equal(string.Empty, Slot(ui, 0));
            Debug.isDebugBuild = debugBuild;
        }

        [Fact]
        public void QaScreenButtonsWriteTheirResults()
        {
            // Each QA button writes into the one output text, which is read right after the press.
            var qa = DebugCanvas().DebugCanvas.transform.Find("QA").GetComponent<CustomTests>();
            var output = qa.outputText;

            GameWorld.Press(qa, "FacebookTest");
            Assert.Equal("FB: " + Facebook.Unity.FB.AppId, output.text);

            GameWorld.Press(qa, "FirebaseRemoteConfig");
            Assert.Contains("EnableMapAds", output.text);

            // The count taken before the press marks where to search, so only events this press
            // logged are matched; the send can land on a later frame, hence RunUntil.
            int events = GameWorld.EventCount;
            GameWorld.Press(qa, "AnalyticsTest");
            Assert.Equal("Analytics: sent analyticsTest", output.text);
            GameWorld.RunUntil(() => GameWorld.Events("analyticsTest", events).Any());
            var sent = GameWorld.Events("analyticsTest", events).First();
            Assert.Equal("analyticsTestParamValue", sent["analyticsTestParam"]);

            // The recorded exceptions are counted first too, and only the ones this press adds are
            // compared: a warning, then an error.
            int reports = Fabric.Crashlytics.Crashlytics.RecordedExceptions.Count;
            GameWorld.Press(qa, "CrashlyticsTest");
            Assert.Equal(new[] { "WARNING: TEST_FABRIC", "ERROR: TEST_FABRIC" },
                Fabric.Crashlytics.Crashlytics.RecordedExceptions.Skip(reports).Select(r => r.Name));
            Assert.StartsWith("Crashlytics:", output.text);

            var triggers = qa.transform.parent.Find("BundleTriggers").GetComponent<ModularBundleTriggersTest>();
            GameWorld.Press(triggers, "TestSC");
            // The expected verdict follows GetCurrentSC: below 1000 the text ends in valid, so 999
            // gives valid and 1000 invalid.
            Assert.Equal("sclessthan trigger\n" + (Match3.PlayerStatus.GetCurrentSC() < 1000 ? "valid" : "invalid"), triggers.triggerText.text);
        }

        [Fact]
        public void LanguageScriptsChangeTheLanguageAndTextsFollow()
        {
            var go = new GameObject("dbgt language");
            var label = go.AddComponent<Text>();
            // Localize on the same object keeps this Text in step with the current language, so
            // switching to French rewrites it.
            go.AddComponent<Localize>().SetTerm("time_label_day");
            var buttons = go.AddComponent<tk2dChangeLanguage>();

            buttons.SetLanguage_French();
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("j", label.text);

            // The older translator is added while the object is inactive, so the text already
            // holds the term when activation runs the component.
            var old = new GameObject("dbgt old i18n");
            old.SetActive(false);
            var oldText = old.AddComponent<Text>();
            oldText.text = "time_label_day";
            old.AddComponent<TPI18nTextTranslator>();
            old.SetActive(true);
            Assert.Equal("j", oldText.text);

            go.AddComponent<ToggleLanguage>();
            // ToggleLanguage gets about 3.2 s worth of frames, the time divided by the frame time,
            // e.g. 160 frames at 0.02 s.
            Engine.RunFrames((int)(3.2f / Engine.FrameDeltaTime));
            Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
            Assert.Equal("d", label.text);

            // Destroying both objects stops ToggleLanguage before English is set back for later
            // tests.
            Object.Destroy(go);
            Object.Destroy(old);
            Engine.Frame();
            buttons.SetLanguage_English();
            LocalizationManager.CurrentLanguage = "English";
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
        }

        static IntegrationTestResult RunIntegrationTest(string name, float seconds)
        {
            // The wait limit is the time in frames plus 30 spare, e.g. 15 s at 0.02 s gives 780
            // frames; the result is matched to this instance.
            var test = Object.Instantiate(Resources.Load<GameObject>("IntegrationTests/" + name));
            GameWorld.RunUntil(() => IntegrationTest.Results.Any(r => r.Test == test), (int)(seconds / Engine.FrameDeltaTime) + 30);
            Engine.RunFrames(5);
            var result = IntegrationTest.Results.First(r => r.Test == test);
            Object.Destroy(test);
            Engine.Frame();
            return result;
        }

        [Fact]
        public void InGameHudIntegrationTestsPassOnTheMap()
        {
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            foreach (var name in new[] { "FlagHUDIntegrationTest", "ShowPopupHUDIntegrationTest", "ShowPopupHUDHiddenIntegrationTest" })
            {
                var result = RunIntegrationTest(name, 15f);
                Assert.True(result.Passed, name + ": " + result.Message);
            }
        }

        [Fact]
        public void DotweenInitPicksItsSettingsByBuildType()
        {
            bool debugBuild = Debug.isDebugBuild;
            bool report = DG.Tweening.DOTween.showUnityEditorReport;
            var prefab = Resources.Load<GameObject>("DotweenInit");

            Debug.isDebugBuild = true;
            // Instantiating the prefab is expected to apply its settings at once, as they are read
            // before any frame runs.
            Object.Destroy(Object.Instantiate(prefab));
            Assert.True(DG.Tweening.DOTween.showUnityEditorReport);

            Debug.isDebugBuild = false;
            Object.Destroy(Object.Instantiate(prefab));
            Assert.False(DG.Tweening.DOTween.showUnityEditorReport);
            Assert.Equal(DG.Tweening.AutoPlay.None, DG.Tweening.DOTween.defaultAutoPlay);

            Debug.isDebugBuild = debugBuild;
            // The report flag is static and outlives the prefab, so it is restored along with the
            // build flag.
            DG.Tweening.DOTween.showUnityEditorReport = report;
            Engine.Frame();
        }
    }
}
