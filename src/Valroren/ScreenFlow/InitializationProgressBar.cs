using DG.Tweening;
using UnityEngine;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// The progress bar shown over the screens while content initializes or downloads: its
    /// visibility, its fill (0 to 1) and its status text (a localization term). The bar's art is
    /// not part of this code: it is the state alone.
    /// </summary>
    public class InitializationProgressBar : TPSingleton<InitializationProgressBar>
    {
        private float _progress;

        public bool InitializationBarVisibility { get; set; }

        public float InitializationProgress
        {
            get { return _progress; }
            set { _progress = Mathf.Clamp01(value); }
        }

        public string InitializationTextLocale { get; set; }

        public void FillTo(float progress, float time)
        {
            DOVirtual.Float(InitializationProgress, progress, time, value => InitializationProgress = value).Play();
        }
    }
}
