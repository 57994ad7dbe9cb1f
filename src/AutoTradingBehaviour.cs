/// <summary>
/// A staff member sells on its own: after the trade time the sale is tried, with the staff bonus.
/// </summary>
public class AutoTradingBehaviour : TradingBehaviour
{
    /// <summary>
    /// Seconds from start until the sale is tried, unless a subclass overrides Duration.
    /// </summary>
    private const float TradeTime = 5f;

    private readonly GameTimer _timer = new GameTimer();

    public AutoTradingBehaviour(TradeController trade, SaleContext sale) : base(trade, sale)
    {
    }

    protected virtual float Duration
    {
        get { return TradeTime; }
    }

    protected virtual float ChanceBonus
    {
        get { return StaffBonus; }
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
        // OnStop detaches these handlers, so each stop and start cycle leaves one subscription of
        // each.
        _timer.OnTimeChangedEvent += Timer_OnTimeChanged;
        _timer.OnTimerEndedEvent += Timer_OnTimerEnded;
        _timer.Start(Duration);
    }

    protected override void OnStop()
    {
        _timer.OnTimeChangedEvent -= Timer_OnTimeChanged;
        _timer.OnTimerEndedEvent -= Timer_OnTimerEnded;
        _timer.Reset();
    }

    private void Timer_OnTimeChanged(float time)
    {
        // Mirrors the timer's progress into the shared progress value on each time change.
        _progress.Set(_timer.Progress);
    }

    private void Timer_OnTimerEnded()
    {
        // Progress is forced to 1 so the view ends full, then the result of the sale with
        // ChanceBonus is passed to Finish.
        _progress.Set(1f);
        Finish(Trade.Sell(Sale, ChanceBonus));
    }
}
