// Stand-in for Unity's engine (UnityEngine.Events): the two-argument UnityAction, the type of SceneManager.sceneLoaded.
// (Core only needs this one; if the UI stand-ins define UnityEngine.Events.UnityAction<T0, T1> too, keep theirs.)
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
