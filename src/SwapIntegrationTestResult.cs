using UnityEngine;
using Match3;

/// <summary>
/// Pairs a swap test's pass flag with its message.
/// </summary>
public class SwapIntegrationTestResult
{
    public string msg;
    public bool passed;

    public SwapIntegrationTestResult(string msg, bool passed)
    {
        this.msg = msg;
        this.passed = passed;
    }
}
