// Stand-in for Unity Test Tools (global class IntegrationTest): the attributes of an in-game integration test and
// its Pass/Fail, which log and record the outcome; test hook Results.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IntegrationTest
{
    /// <summary>Test hook: every Pass and Fail reported, in order.</summary>
    public static readonly List<IntegrationTestResult> Results = new List<IntegrationTestResult>();

    public static void Pass(GameObject go)
    {
        Results.Add(new IntegrationTestResult(go, true, null));
        Debug.Log("IntegrationTest passed: " + (go == null ? "(none)" : go.name));
    }

    public static void Fail(GameObject go, string reason)
    {
        Results.Add(new IntegrationTestResult(go, false, reason));
        Debug.LogError("IntegrationTest failed: " + (go == null ? "(none)" : go.name) + ": " + reason);
    }

    /// <summary>Marks a test component that runs in the named scene.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public DynamicTestAttribute(string sceneName)
        {
            SceneName = sceneName;
        }

        public string SceneName { get; private set; }
    }

    /// <summary>The seconds a test may run before it counts as failed.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public TimeoutAttribute(float seconds)
        {
            Timeout = seconds;
        }

        public float Timeout { get; private set; }
    }
}

/// <summary>Test record: one outcome an integration test reported.</summary>
public sealed class IntegrationTestResult
{
    public IntegrationTestResult(GameObject test, bool passed, string message)
    {
        Test = test;
        Passed = passed;
        Message = message;
    }

    public GameObject Test { get; private set; }
    public bool Passed { get; private set; }
    public string Message { get; private set; }
}
