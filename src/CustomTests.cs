/*
 * Button handlers that exercise native SDKs and write a short summary to outputText. They report
 * Facebook's state and app id, show a remote config value, send a one-parameter analytics event,
 * and record two Crashlytics custom exceptions. NativeTests runs analytics, then Crashlytics, then
 * Facebook, so the text it leaves behind is the Facebook line.
 */
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;
using FendaDex;

using System.Collections.Generic;

public class CustomTests : MonoBehaviour
{
    public Text outputText;

    public void FacebookTest()
    {
        // Grey means the SDK is initialized; red means it is not.
        outputText.color = FB.IsInitialized ? Color.grey : Color.red;
        outputText.text = "FB: " + FB.AppId;
    }

    public void FirebaseRemoteConfig(string remoteKey)
    {
        outputText.text = TalriDor.RemoteConfig.GetValue(remoteKey);
    }

    public void AnalyticsTest(string analyticEvent)
    {
        // For example, "nativeTest" sends the parameter "nativeTestParam" with the value
        // "nativeTestParamValue".
        AnalyticsParameter param = new AnalyticsParameter(analyticEvent + "Param", analyticEvent + "ParamValue");
        List<AnalyticsParameter> parameters = new List<AnalyticsParameter>();

        parameters.Add(param);
        SyriVik.instance.SendEvent(analyticEvent, parameters);

        outputText.text = "Analytics: sent " + analyticEvent;

    }

    public void CrashlyticsTest()
    {

        CrashLyticsCustomWarning();
        CrashLyticsCustomError();
        
        outputText.text = "Crashlytics: recorded TEST_FABRIC warning and error";
    }


    void CrashLyticsCustomError()
    {
        // Splitting with a count of 3 keeps at most three parts. Index 2 holds everything after
        // the first two frame lines, which drops the StackTrace getter and this method. This needs
        // at least three lines in the trace.
        string[] stackTraceLines = System.Environment.StackTrace.Split("\n".ToCharArray(), 3);
        string stackTrace = stackTraceLines[2];
        Fabric.Crashlytics.Crashlytics.RecordCustomException("ERROR: TEST_FABRIC", "reasons for testing fabric", stackTrace);
    }

    void CrashLyticsCustomWarning()
    {
        string[] stackTraceLines = System.Environment.StackTrace.Split("\n".ToCharArray(), 3);
        string stackTrace = stackTraceLines[2];
        Fabric.Crashlytics.Crashlytics.RecordCustomException("WARNING: TEST_FABRIC", "reasons for testing fabric", stackTrace);
    }

    public void NativeTests()
    {
        AnalyticsTest("nativeTest");
        CrashlyticsTest();
        FacebookTest();
    }
}
