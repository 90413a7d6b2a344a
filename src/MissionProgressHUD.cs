/*
 * Drives a Slider's value with a tween and mirrors each value into a child label. Start hooks
 * onValueChanged, so every tween step passes through UpdateProgressInternal. That method writes
 * the label and shows the fill only when the value is above zero.
 */
using DG.Tweening;
using System;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;

public class MissionProgressHUD : MonoBehaviour
{
    public Ease easeType;
    public float animationTime = 0.5f;
    public bool fraction = true;
    public Image onCompleteImg;


    private Slider _progressBar;
    private Text _progressText;
    private Sequence _barAnimation;

    /// <summary>
    /// A negative totalTime, including the default of -1, falls back to animationTime. The tween
    /// runs from the bar's current value, and Callback, if given, runs when the sequence completes.
    /// </summary>
    public void UpdateProgress(float targetValue, Action Callback = null, float totalTime = -1f)
    {
        _barAnimation = DOTween.Sequence();

        if (totalTime < 0.0f)
        {
            totalTime = animationTime;
        }

        var colorElement = DOTween.To(value => _progressBar.value = value, _progressBar.value, targetValue, totalTime);
        colorElement.SetEase(easeType);
        _barAnimation.Insert(0.0f, colorElement);
        _barAnimation.OnComplete(() =>
        {
            if (Callback != null)
            {
                Callback();
            }
        });
        _barAnimation.Play();
    }

    /// <summary>
    /// Example: value 3.7 with maxValue 10 shows "3/10" in fraction mode or "3%" otherwise. The
    /// completion image is turned on only when the bar sits exactly at maxValue.
    /// </summary>
    private void UpdateProgressInternal(float value)
    {      
        if (fraction)
        {
            _progressText.text = (int)value + "/" + _progressBar.maxValue;
        }
        else
        {
            _progressText.text = (int)value + "%";
        }
        
        if (value <= 0)
        {
            _progressBar.fillRect.gameObject.SetActive(false);
        }
        else
        {
            _progressBar.fillRect.gameObject.SetActive(true);

            if (_progressBar.value == _progressBar.maxValue && onCompleteImg != null)
            {
                onCompleteImg.enabled = true;
            }
        }
    }
    
    private void Awake()
    {
        _progressBar = GetComponent<Slider>();
        if (_progressBar == null)
        {
            FenleLix.LogError("MissionProgressionHUD: does not have progression Bar (Slider Component)");
        }

        _progressText = GetComponentInChildren<Text>();
        if (_progressText == null)
        {
            FenleLix.LogError("MissionProgressionHUD: does not have progression Text (Text Component)");
        }
    }

    private void Start()
    {
        // Writes the label once for the starting value, before any change fires the listener.
        UpdateProgressInternal((int)_progressBar.value);
        _progressBar.onValueChanged.AddListener(value => UpdateProgressInternal(_progressBar.value));
    }
}
