/*
 * Initializes DOTween once in Awake, choosing the development settings in the editor and in
 * development builds and the release settings otherwise. Recycling is off, and new tweens are
 * auto-killed but never auto-played, so each one must be started explicitly.
 */
using UnityEngine;
using DG.Tweening;

public class DotweenInit : MonoBehaviour {
   [Tooltip("Dotween initialization settings for editor and development builds")]
   public DotweenSettings developmentSettings;
   [Tooltip("Dotween initialization settings for release builds")]
   public DotweenSettings releaseSettings;

   void Awake() {
      DotweenSettings settings = Debug.isDebugBuild ? developmentSettings : releaseSettings;
      IDOTweenInit initializer = DOTween.Init(recycleAllByDefault: false, useSafeMode: settings.useSafeMode, logBehaviour: settings.logBehaviour);
      initializer.SetCapacity(settings.tweensCapacity, settings.sequencesCapacity);
      DOTween.showUnityEditorReport = settings.showEditorReport;
      DOTween.defaultAutoKill = true;
      DOTween.defaultAutoPlay = DG.Tweening.AutoPlay.None;
   }
}
