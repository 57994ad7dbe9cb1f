/*
 * Starting hooks the timer's tick and end events, takes the manual trading window from the pool
 * (or builds one), fills it from the sale and wires its three buttons, then sets patience to full.
 * From then on, timer ticks keep _progress up to date. The yes button, the no button or the timer
 * running out each call Finish. Stopping unhooks the timer events, resets the timer and hides the
 * window, unwiring the same three buttons. Pause and Resume only pause and resume the timer, so
 * patience stops draining while paused.
 */
using UnityEngine;

/// <summary>
/// The player trades in the manual trading window: yes sells the demand (with the staff bonus), no
/// lets the customer go. The customer waits WaitingTime; Progress is the patience left, and at zero
/// the trade fails.
/// </summary>
public class ManualTradingBehaviour : TradingBehaviour
{
    /// <summary>
    /// Length of full patience; SetProgres scales it to place the timer's starting point.
    /// </summary>
    private const float WaitingTime = 30f;

    private readonly GameTimer _timer = new GameTimer();
    private ManualTradingWindowController _window;

    public ManualTradingBehaviour(TradeController trade, SaleContext sale) : base(trade, sale)
    {
    }

    /// <summary>
    /// Sets the patience left, from 0 to 1, and lets it run down from there.
    /// </summary>
    public void SetProgres(float progress)
    {
        progress = Mathf.Clamp01(progress);
        // With progress 0.75 the second argument is (1 - 0.75) * 30 = 7.5; clamping first keeps it
        // between 0 and 30 even for out-of-range input.
        _timer.Start(WaitingTime, (1f - progress) * WaitingTime);
        // Sets the shown patience at once instead of waiting for the first timer tick.
        _progress.Set(progress);
    }

    public void HideWindow()
    {
        // Returns at once when no window is held, so OnStop after an earlier HideWindow does
        // nothing more here.
        if (_window == null)
        {
            return;
        }

        var presenter = _window.Presenter;
        if (presenter != null)
        {
            // Mirrors ShowWindow's subscriptions, so a window later taken again from the pool no
            // longer calls this behaviour's handlers.
            presenter.UnsubscribeNextButton(OnNextButtonClicked);
            presenter.UnsubscribeBreakButton(OnBreakButtonClicked);
            presenter.UnsubscribeResetToDefaultBtn(OnResetButtonClicked);
        }

        MonoSingleton<WindowsPool>.Instance.HideWindow(_window);
        _window = null;
    }

    public override void Pause()
    {
        _timer.Pause();
    }

    public override void Resume()
    {
        _timer.Resume();
    }

    protected override void OnStart()
    {
        // The events are hooked before SetProgres starts the timer, so no tick or end is missed.
        _timer.OnTimeChangedEvent += Timer_OnTimeChanged;
        _timer.OnTimerEndedEvent += Timer_OnTimerEnded;
        ShowWindow();
        SetProgres(1f);
    }

    protected override void OnStop()
    {
        _timer.OnTimeChangedEvent -= Timer_OnTimeChanged;
        _timer.OnTimerEndedEvent -= Timer_OnTimerEnded;
        _timer.Reset();
        HideWindow();
    }

    private void ShowWindow()
    {
        var pool = MonoSingleton<WindowsPool>.Instance;
        // A pooled window of this type is reused; only when there is none is a new one made and
        // initialised.
        _window = pool.GetWindowControllerByType(WindowType.ManualTradingWindow) as ManualTradingWindowController;
        if (_window == null)
        {
            _window = new ManualTradingWindowController(WindowsPriority.MiddlePriority);
            _window.Init();
        }

        var presenter = _window.Presenter;
        // Without a presenter the window is still shown but neither filled nor wired, so only the
        // timer can end the trade.
        if (presenter != null)
        {
            FillWindow(presenter);
            presenter.SubscribeNextButton(OnNextButtonClicked);
            presenter.SubscribeBreakButton(OnBreakButtonClicked);
            presenter.SubscribeResetToDefaultBtn(OnResetButtonClicked);
        }

        pool.ShowWindow(_window);
    }

    private void FillWindow(ManualTradingWindowPresenter presenter)
    {
        var demand = Sale.Customer.Demand;
        presenter.SetWaitingPercent(_progress);
        presenter.UpdateCustomerInfo(Sale.Customer);
        presenter.UpdateStaffInfo(Trade.Staff != null ? Trade.Staff.Human : null);
        presenter.UpdateStrainInfo(demand.Strain);

        var goods = Trade.GoodsOwner.GetGoods(demand.Strain);
        // When there are no goods of the demanded strain, the window goes to NoGoods with a
        // maximum count of 0, and OnNextButtonClicked then ignores yes.
        if (goods == null)
        {
            presenter.SetState(ManualTradingWindowPresenter.ManualTradingState.NoGoods);
            presenter.SetMaxCountValue(0);
            return;
        }

        presenter.SetState(ManualTradingWindowPresenter.ManualTradingState.IntroAvailable);
        presenter.SetMaxCountValue(goods.Count);
        ResetToDefault(presenter);
    }

    private void ResetToDefault(ManualTradingWindowPresenter presenter)
    {
        presenter.SetDefaultCountValue(Sale.Customer.Demand.Quantity);
        presenter.SetDefaultPriceValue(Sale.PerItemPrice);
        // Example: a demand of 3 at 20 per item shows a total of 60.
        presenter.SettradingTotalPrice(Sale.PerItemPrice * Sale.Customer.Demand.Quantity);
    }

    private void OnNextButtonClicked(ViewPresenter button)
    {
        // Yes does nothing without a window, or while FillWindow's NoGoods state holds.
        if (_window == null || _window.Presenter.CurrentState == ManualTradingWindowPresenter.ManualTradingState.NoGoods)
        {
            return;
        }

        // The trade result is taken from Sell with the sale and staff bonus; the count and price
        // shown in the window are not read here.
        Finish(Trade.Sell(Sale, StaffBonus));
    }

    private void OnBreakButtonClicked(ViewPresenter button)
    {
        Finish(TradeResults.Fail);
    }

    private void OnResetButtonClicked(ViewPresenter button)
    {
        if (_window != null)
        {
            ResetToDefault(_window.Presenter);
        }
    }

    private void Timer_OnTimeChanged(float time)
    {
        // Patience left is the complement of the timer's progress: timer progress 0.4 leaves 0.6.
        _progress.Set(1f - _timer.Progress);
    }

    private void Timer_OnTimerEnded()
    {
        // Patience is zeroed before finishing so the shown value ends empty.
        _progress.Set(0f);
        Finish(TradeResults.Fail);
    }
}
