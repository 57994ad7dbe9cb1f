/// <summary>
/// One way of running a trade at a cashbox. It ends the trade through its TradeController, which
/// stops it; Progress is what its view shows (auto and idle: the trade done, manual: the customer's
/// patience left).
/// </summary>
public abstract class TradingBehaviour : IPausable
{
    public enum States
    {
        None,
        Running,
        Done
    }

    protected readonly FloatProperty _progress = new FloatProperty();

    protected TradingBehaviour(TradeController trade, SaleContext sale)
    {
        Trade = trade;
        Sale = sale;
    }

    protected TradeController Trade { get; private set; }

    protected SaleContext Sale { get; private set; }

    public States State { get; private set; }

    public IReadOnlyProperty<float> Progress
    {
        get { return _progress; }
    }

    /// <summary>
    /// The staff's charisma against the customer's, as a chance: 7 against 4 adds 0.3.
    /// </summary>
    protected float StaffBonus
    {
        get { return Trade.Staff == null ? 0f : (Trade.Staff.Human.Charisma.Value - Sale.Customer.Charisma) / 10f; }
    }

    public void Start()
    {
        State = States.Running;
        OnStart();
    }

    public void Stop()
    {
        if (State != States.Running)
        {
            return;
        }

        State = States.Done;
        OnStop();
    }

    public abstract void Pause();

    public abstract void Resume();

    protected abstract void OnStart();

    protected abstract void OnStop();

    protected void Finish(TradeResults result)
    {
        if (State == States.Running)
        {
            Trade.StopTrading(result, false);
        }
    }
}
