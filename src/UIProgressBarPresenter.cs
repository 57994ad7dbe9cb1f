/*
 * Presents a progress bar. SetProgress sets an image's fill amount and, when colour progress is
 * on, tints it by the first configured range that holds the value; a second image shows a buff
 * fill. The SetValueProgress overloads write a caption as time remaining, as "current/target", as
 * a clamped percentage or as raw text, and each is skipped when no label is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBarPresenter : ViewPresenter
{
    /// <summary>
    /// One colour band: a progress value within RangeStart..RangeEnd, both ends inclusive, takes
    /// RangeColor.
    /// </summary>
    [System.Serializable]
    public class ProgressColorHelper
    {
        [Range(0, 1)]
        public float RangeStart = 0;
        [Range(0, 1)]
        public float RangeEnd = 1;
        public Color RangeColor = Color.white;
    }

    private const string kProgressValueMaskPercentage = "{0}%";
    private const string kProgressValueMaskCurrentTarget = "{0}/{1}";

    private const int kMaxPercentage = 100;
    private const int kMinPercentage = 0;

    [SerializeField]
    private Image _img;
    [SerializeField]
    private Image _buff;
    [SerializeField]
    private UILabelPresenter _valueProgress;
    [SerializeField]
    private bool _useColorProgress;
    [SerializeField]
    private ProgressColorHelper[] _colorsHelper;

    /// <summary>
    /// Set progress.
    /// </summary>
    /// <param name="progress">Fill amount.</param>
    public void SetProgress(float progress)
    {
        if (_img == null)
        {
            return;
        }

        // Progress is passed on unchanged, and Unity's Image clamps fillAmount to 0..1.
        _img.fillAmount = progress;
        
        if (_useColorProgress)
        {
            _img.color = GetColorByProgress(progress);
        }
    }

    public void SetBuffProgess(float progress)
    {
        _buff.fillAmount = progress;
    }
    
    /// <summary>
    /// Set progress value (time representation).
    /// </summary>
    /// <param name="seconds">Time left, sec</param>
    public void SetValueProgress(double seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
        var remainedValue = Formating.TimeToString(ts, true);

        if (_valueProgress != null)
        {
            _valueProgress.SetText(remainedValue);
        }
    }

    public void SetValueProgress(int current, int target)
    {
        // Example: current 3 and target 10 give "3/10".
        var remainedValue = string.Format(kProgressValueMaskCurrentTarget, current, target);
        
        if (_valueProgress != null)
        {
            _valueProgress.SetText(remainedValue);
        }
    }

    public void SetValueProgress(string text)
    {
        if (_valueProgress != null)
        {
            _valueProgress.SetText(text);
        }
    }

    /// <summary>
    /// Set progress value (percentage representation)
    /// </summary>
    /// <param name="progress">Percentage value</param>
    public void SetValueProgress(float progress)
    {
        // The cast truncates toward zero before clamping: 0.456 gives 45 and "45%", 1.2 gives 120,
        // which is clamped to 100, and -0.3 gives -30, which is clamped to 0.
        int percent = Mathf.Clamp((int)(progress * kMaxPercentage), kMinPercentage, kMaxPercentage);
        var remainedValue = string.Format(kProgressValueMaskPercentage, percent);
        
        if (_valueProgress != null)
        {
            _valueProgress.SetText(remainedValue);
        }
    }

    /// <summary>
    /// Show progress value widget, if it is used.
    /// </summary>
    public void ShowValueProgress()
    {
        if (_valueProgress != null)
        {
            _valueProgress.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hide progress value widget, if it is used.
    /// </summary>
    public void HideValueProgress()
    {
        if (_valueProgress != null)
        {
            _valueProgress.gameObject.SetActive(false);
        }
    }

    private Color GetColorByProgress(float progress)
    {
        // Entries are tested in array order and the first match wins. With bands 0..0.5 and
        // 0.5..1, a progress of exactly 0.5 takes the first colour.
        for (int i = 0; i < _colorsHelper.Length; i++)
        {
            if (progress >= _colorsHelper[i].RangeStart && progress <= _colorsHelper[i].RangeEnd)
            {
                return _colorsHelper[i].RangeColor;
            }
        }
        
        // A value outside every band falls back to white.
        return Color.white;
    }
}
