using System;
using Core.Messaging;
using DependecyInjection;

/// <summary>
/// Runs the trade of one cashbox: one customer at a time, served by the behaviour of the trading
/// type. A trade ends through StopTrading, which clears the customer and the behaviour before
/// OnTradeFinished is raised.
/// </summary>
public class TradeController : IPausable, IDeInitializable
{
    public enum TradingTypes
    {
        Auto,
        Manual,
        Idle
    }

    private readonly CashboxController _cashbox;
    private readonly FloatProperty _stateProgress = new FloatProperty();

    public event Action<IHuman, bool> OnTradeStarted;
    public event Action<IHuman, TradeResults, bool> OnTradeFinished;

    public TradeController(CashboxController cashbox, IGoodsOwnerComponent goodsOwner)
    {
        _cashbox = cashbox;
        GoodsOwner = goodsOwner;
    }

    public IGoodsOwnerComponent GoodsOwner { get; private set; }

    public IHuman Customer { get; private set; }

    public IEmployee Staff { get; private set; }

    public TradingBehaviour CurrentBehaviour { get; private set; }

    public IReadOnlyProperty<float> StateProgress
    {
        get { return _stateProgress; }
    }

    /// <summary>
    /// A running trade is ended silently first. Auto trading without an assigned staff member is
    /// idle trading. A customer without a demanded strain fails at once.
    /// </summary>
    public void StartTrading(IHuman customer, TradingTypes type, bool silent)
    {
        StopTrading(TradeResults.None, true);

        var entity = customer as HumanEntity;
        var demand = entity != null
            ? entity.CreateDemandContext()
            : DependencyResolver<IDemandContextFactory>.Resolve().CreateDemandContext(customer.Demand);
        var sale = new SaleContext(new CustomerContext(customer, demand));

        Customer = customer;
        Staff = _cashbox.AssignedStaff.Value;
        CurrentBehaviour = CreateBehaviour(type, sale);
        CurrentBehaviour.Progress.ValueChanged += Behaviour_Progress_ValueChanged;

        if (OnTradeStarted != null)
        {
            OnTradeStarted(customer, silent);
        }

        if (demand.Strain == null)
        {
            StopTrading(TradeResults.Fail, silent);
            return;
        }

        CurrentBehaviour.Start();
    }

    /// <summary>
    /// Does nothing without a running trade. A result other than None posts PlantTradeMessage.
    /// </summary>
    public void StopTrading(TradeResults result, bool silent)
    {
        var behaviour = CurrentBehaviour;
        if (behaviour == null)
        {
            return;
        }

        var customer = Customer;
        CurrentBehaviour = null;
        Customer = null;
        Staff = null;

        behaviour.Progress.ValueChanged -= Behaviour_Progress_ValueChanged;
        behaviour.Stop();
        _stateProgress.Set(0f);

        if (result != TradeResults.None)
        {
            Messaging.GlobalMessageBus.Post(this, new PlantTradeMessage(result == TradeResults.Success));
        }

        if (OnTradeFinished != null)
        {
            OnTradeFinished(customer, result, silent);
        }
    }

    /// <summary>
    /// Sells the customer's demand from the goods. A strain out of stock posts
    /// CantBuyDesiredWeedMessage; the sale itself succeeds by the strain's chance plus the bonus.
    /// </summary>
    public TradeResults Sell(SaleContext sale, float additionalChanceOfSuccess)
    {
        var strain = sale.Customer.Demand.Strain;
        if (strain == null || !GoodsOwner.HasGoods(strain))
        {
            Messaging.GlobalMessageBus.Post(this, new CantBuyDesiredWeedMessage(false, GoodsOwner.HasGoods(), strain));
            return TradeResults.Fail;
        }

        if (!GoodsOwner.CanSaleGoods(sale, additionalChanceOfSuccess))
        {
            return TradeResults.Fail;
        }

        return GoodsOwner.SaleGoods(sale) > 0 ? TradeResults.Success : TradeResults.Fail;
    }

    public void Pause()
    {
        if (CurrentBehaviour != null)
        {
            CurrentBehaviour.Pause();
        }
    }

    public void Resume()
    {
        if (CurrentBehaviour != null)
        {
            CurrentBehaviour.Resume();
        }
    }

    public void DeInit()
    {
        StopTrading(TradeResults.None, true);
    }

    private TradingBehaviour CreateBehaviour(TradingTypes type, SaleContext sale)
    {
        switch (type)
        {
            case TradingTypes.Manual:
                return new ManualTradingBehaviour(this, sale);
            case TradingTypes.Idle:
                return new IdleTradingBehaviour(this, sale);
            default:
                return Staff != null ? new AutoTradingBehaviour(this, sale) : new IdleTradingBehaviour(this, sale);
        }
    }

    private void Behaviour_Progress_ValueChanged(float progress)
    {
        _stateProgress.Set(progress);
    }
}
