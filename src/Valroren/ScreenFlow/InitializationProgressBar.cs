using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// The progress bar shown over the screens while content initializes or downloads: its
    /// visibility, its fill (0 to 1) and its status text (a localization term).
    /// </summary>
    public class InitializationProgressBar : TPSingleton<InitializationProgressBar>
    {
        public GameObject barRoot;
        public Slider progressSlider;
        public Text statusText;

        private bool _visible;
        private float _progress;
        private string _textLocale;

        public bool InitializationBarVisibility
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (barRoot != null)
                {
                    barRoot.SetActive(value);
                }
            }
        }

        public float InitializationProgress
        {
            get { return _progress; }
            set
            {
                _progress = Mathf.Clamp01(value);
                if (progressSlider != null)
                {
                    progressSlider.value = _progress;
                }
            }
        }

        public string InitializationTextLocale
        {
            get { return _textLocale; }
            set
            {
                _textLocale = value;
                if (statusText != null)
                {
                    statusText.text = I2.Loc.LocalizationManager.GetTermTranslation(value);
                }
            }
        }

        public void FillTo(float progress, float time)
        {
            DOVirtual.Float(InitializationProgress, progress, time, value => InitializationProgress = value).Play();
        }
    }
}
