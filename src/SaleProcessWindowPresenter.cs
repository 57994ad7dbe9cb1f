using UnityEngine;

// view for progress bar that gives some time to prepare and sale weed
public class SaleProcessWindowPresenter : ViewPresenter
{
    [SerializeField] private UIButtonPresenter _tradeButton;
    [SerializeField] private UIProgressBarPresenter _progressBarPresenter;
    private Vector3 _worldPosition;
    private RectTransform _rectTransform;

    public UIButtonPresenter TradeButton
    {
        get { return _tradeButton; }
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Forwards the value straight to the bar with no clamping, so the accepted range is whatever
    /// the bar accepts.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        _progressBarPresenter.SetProgress(progress);
    }
}
