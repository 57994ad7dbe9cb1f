/*
 * Scrolls the ticker content left each frame while active, at _speedNews units per second scaled
 * by frame time. When the content point crosses left of the end point, the content jumps back to
 * the start point and the loop repeats. Show and Hide both put the content back at the start.
 */
using UnityEngine;

public class NewsTickerWindowPresenter : ViewPresenter
{
    public RectTransform _newsTicker;
    public RectTransform _content;
    public NewsTickerBlockPresenter _newsBlockTemplate;
    [SerializeField] private float _speedNews;
    public RectTransform _contentPoint;
    public RectTransform _startPoint;
    public RectTransform _endPoint;
    public UILabelPresenter _timeText;

    public override void Show()
    {
        base.Show();
        AtStartPoint();
    }

    public override void Hide()
    {
        ResetNewsTicker();
        base.Hide();
    }

    public void Update()
    {
        if(!IsActive)
            return;
        
        _content.Translate(Vector3.left * Time.deltaTime * _speedNews);
        // The content point sits after the last block, so crossing the end point means all entries
        // have scrolled past.
        if (_contentPoint.position.x < _endPoint.position.x)
        {
            AtEndPoint();
        }
    }

    public void ResetNewsTicker()
    {
        _content.localPosition = _startPoint.localPosition;
    }

    private void AtStartPoint()
    {
        _content.localPosition = _startPoint.localPosition;
    }

    private void AtEndPoint()
    {
        AtStartPoint();
    }
}
