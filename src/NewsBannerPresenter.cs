/*
 * News banner that shows a message and a row of demand entries in a scrolling ticker, plus a day,
 * week and month clock. Entry blocks come from an object pool built on the ticker's template and
 * content. While the banner is shown, it follows the game clock through Changed events; Hide and
 * OnDestroy detach those handlers. Show takes the auto-hide flag from the controller before the
 * base show runs.
 */
using Banners;
using static Game;
using System.Collections.Generic;
using UnityEngine;

public class NewsBannerPresenter : BaseBannerPresenter<NewsBannerController>
{
    [SerializeField] private NewsTickerWindowPresenter _ticker;
    public UILabelPresenter newsMessage;
    public UIButtonPresenter BtnClosePresenter;

    private ObjectPool _pool;
    private List<NewsTickerBlockPresenter> _newsBlocksList = new List<NewsTickerBlockPresenter>();

    protected void Awake()
    {
        BtnClosePresenter.Command().Clicked += OnBtnCloseClicked;
    }

    protected void OnDestroy()
    {
        // Game.Controller may already be gone during teardown, and unsubscribing dereferences it.
        if (Game.Controller != null)
        {
            UnsubscribeGameTime();
        }
        if (BtnClosePresenter)
        {
            BtnClosePresenter.Command().Clicked -= OnBtnCloseClicked;
        }
    }

    protected override void OnInit()
    {
        _pool = new ObjectPool(_ticker._newsBlockTemplate.gameObject, 10, 20, _ticker._content);
        _ticker.ResetNewsTicker();
    }

    public override void Show()
    {
        // Must precede base.Show, because OnShowCompleted reads this flag when deciding whether to
        // start the auto-hide timer.
        _isAutoHideEnabled = Controller.IsAutoHideEnabled;
        base.Show();

        _ticker.Show();
        SubscribeGameTime();
        // Fills the clock at once instead of waiting for the next Changed event.
        UpdateGameTime();
    }

    public override void Hide()
    {
        UnsubscribeGameTime();
        base.Hide();
    }

    protected override void UpdateContent()
    {
        newsMessage.SetText(Controller.Message);
        UpdateDemandList(Controller.DemandList);
    }

    private void UpdateDemandList(List<NewsBannerController.Entry> list)
    {
        // Earlier blocks are deactivated before new ones are drawn, so only the current entries
        // are visible.
        if (_newsBlocksList != null)
        {
            for (int p = 0; p < _newsBlocksList.Count; p++)
            {
                _newsBlocksList[p].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            var newsBlock = _pool.GetObject();
            newsBlock.transform.localScale = Vector3.one;
            var newsEntryInfo = newsBlock.GetComponent<NewsTickerBlockPresenter>();
            // Moving each block to the end keeps the visual order equal to the list order.
            newsEntryInfo.transform.SetAsLastSibling();
            _newsBlocksList.Add(newsEntryInfo);
            var entry = list[i];
            newsEntryInfo.Show(entry.Alias, entry.Value, entry.StrainName, entry.Up);
        }

        // The content point goes after all blocks, so it marks the end of the ticker content that
        // NewsTickerWindowPresenter watches.
        _ticker._contentPoint.transform.SetAsLastSibling();
    }

    private void UpdateGameTime()
    {
        var days = Game.Controller.Time.Days.Value;
        var weeks = Game.Controller.Time.Weeks.Value;
        var months = Game.Controller.Time.Months.Value;

        // For example, days 5, weeks 1 and months 12 give "D:05 W:01 M:12".
        string timeString = string.Format("D:{0} W:{1} M:{2}",days.ToString("00"),weeks.ToString("00"), months.ToString("00"));

        _ticker._timeText.SetText(timeString);
    }

    private void SubscribeGameTime()
    {
        var gameTime = Game.Controller.Time;
        gameTime.Days.Changed += UpdateGameTime;
        gameTime.Weeks.Changed += UpdateGameTime;
        gameTime.Months.Changed += UpdateGameTime;
    }

    private void UnsubscribeGameTime()
    {
        var gameTime = Game.Controller.Time;
        gameTime.Days.Changed -= UpdateGameTime;
        gameTime.Weeks.Changed -= UpdateGameTime;
        gameTime.Months.Changed -= UpdateGameTime;
    }

    private void OnBtnCloseClicked(ViewPresenter button)
    {
        Controller.Hide(null);
    }
}
