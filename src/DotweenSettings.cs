using DG.Tweening;
using UnityEngine;

/// <summary>
/// DOTween start-up settings, one asset per build kind; DotweenInit applies one of them.
/// </summary>
[CreateAssetMenu(fileName = "DotweenSettings", menuName = "TPConfigs/DotweenSettings")]
public class DotweenSettings : ScriptableObject
{
    public bool useSafeMode = true;
    public LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
    public int tweensCapacity = 200;
    public int sequencesCapacity = 50;
    public bool showEditorReport;
}
