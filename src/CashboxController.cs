/*
 * Runs one checkout point of a building. Create injects the building and goods owner, then Init
 * builds a human queue sized from the state and a trade controller over the goods owner. Trade
 * start and finish events from the trade controller are passed on as OnStateChanged and
 * AlertsChanged. A successful trade also posts a ServeCustomerMessage on the global bus. Alert
 * queries are answered from the trade controller, the goods owner and the assigned staff member,
 * and DeInit removes the subscriptions that Init added.
 */
using GameConstants;
using DependecyInjection;
using Core.Messaging;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel.Extensions;

public class CashboxController : IController<CashboxState>, IWorkingPlace, IAlertEventsProvider, IDeInitializable, IPausable, IPositionable, IStateOwner<CashboxState>
{
    private IBuildingController _building;
    private IGoodsOwnerComponent _goodsOwner;

    public HumanQueueController Queue { get; private set; }
    public TradeController Trading { get; private set; }
    
    public event Action<CashboxController> OnStateChanged;

    public string PostDescription {get; set;}

    private readonly Property<IEmployee> _assignedStaff = new Property<IEmployee>();
    public IReadOnlyProperty<IEmployee> AssignedStaff { get { return _assignedStaff; } }

    private readonly Vector3Property _position = new Vector3Property();
    public Vector3Property Position { get { return _position; } }

    private CashboxController()
    {
    }

    /// <summary>
    /// Needs Inject to have run first, because the queue takes _building and the trade controller
    /// takes _goodsOwner. The state's min and max movement timeouts bound the random pause between
    /// queue shifts.
    /// </summary>
    void IController<CashboxState>.Init(CashboxState state)
    {
        Queue = new HumanQueueController();
        Queue.Init(_building, state.QueueSize, state.MinQueueMovementTiomeout, state.MaxQueueMovementTiomeout);
        Trading = new TradeController(this, _goodsOwner);
        Trading.OnTradeStarted += TradeController_OnTradeStarted;
        Trading.OnTradeFinished += TradeController_OnTradeFinished;
        // Staff changes alter the NoSeller answer, so they are reported as alert changes.
        _assignedStaff.Changed += RaiseAlertChanged;
    }

    /// <summary>
    /// Answers NoSeller when a customer is being served with no staff assigned, TradingAutomated
    /// when the trade controller has a behaviour, and Trading when there are goods and no
    /// behaviour. Any other type gives false.
    /// </summary>
    public bool ContainsType(BuildingAlerts.AlertType type)
    {
        if (type == BuildingAlerts.AlertType.NoSeller && Trading.Customer != null && _assignedStaff.Value == null)
        {
            return true;
        }
        if (type == BuildingAlerts.AlertType.TradingAutomated && Trading.CurrentBehaviour != null)
        {
            return true;
        }
        if (type == BuildingAlerts.AlertType.Trading && _goodsOwner.HasGoods() && Trading.CurrentBehaviour == null)
        {
            return true;
        }
        return false;
    }

    public event Action AlertsChanged;

    void Inject(IBuildingController building, IGoodsOwnerComponent goodsOwner)
    {
        _building = building;
        _goodsOwner = goodsOwner;
    }

    public void DeInit()
    {
        Queue.DeInit();
        Trading.DeInit();
        Trading.OnTradeStarted -= TradeController_OnTradeStarted;
        Trading.OnTradeFinished -= TradeController_OnTradeFinished;
        _assignedStaff.Changed -= RaiseAlertChanged;
    }

    public CashboxState GetState()
    {
        var state = new CashboxState();
        return state;
    }

    private void TradeController_OnTradeStarted(IHuman customer, bool silent)
    {
        if (OnStateChanged != null)
        {
            OnStateChanged.Invoke(this);
        }
        RaiseAlertChanged();
    }

    private void TradeController_OnTradeFinished(IHuman customer, TradeResults result, bool silent)
    {
        if (OnStateChanged != null)
        {
            OnStateChanged.Invoke(this);
        }
        RaiseAlertChanged();

        // Only successful trades are announced on the message bus; other results just refresh
        // state and alerts.
        if (result == TradeResults.Success)
        {
            Messaging.GlobalMessageBus.Post(this, new ServeCustomerMessage(customer, result));
        }
    }

    private void RaiseAlertChanged()
    {
        if (AlertsChanged != null)
        {
            AlertsChanged();
        }
    }

    /// <summary>
    /// Any current staff member is cleared before the new one is stored, so at most one employee is
    /// assigned.
    /// </summary>
    public void AttachStaff(IEmployee e)
    {
        if (_assignedStaff != null)
        {
            DetachStaff(_assignedStaff.Value);
        }

        _assignedStaff.Set(e, false);
    }

    /// <summary>
    /// Does nothing unless e is the employee currently assigned, so a stale detach does not clear a
    /// newer assignment.
    /// </summary>
    public void DetachStaff(IEmployee e)
    {
        if (_assignedStaff.Value == e)
        {
            _assignedStaff.Set(null, false);
        }
    }

    /// <summary>
    /// Only the trade controller is paused; the queue is not touched.
    /// </summary>
    public void Pause()
    {
        Trading.Pause();
    }

    public void Resume()
    {
        Trading.Resume();
    }

    /// <summary>
    /// The private constructor and this factory keep the inject-then-init order in one place.
    /// </summary>
    public static CashboxController Create(CashboxState state, IBuildingController building, IGoodsOwnerComponent goodsOwner)
    {
        var controller = new CashboxController();
        controller.Inject(building, goodsOwner);
        ((IController<CashboxState>)controller).Init(state);
        return controller;
    }
}
