/*
 * Runs a selling building: it builds cashboxes from level data and weed containers from saved
 * state, and keeps GoodsHolder matched to what the containers hold. It tracks which cashboxes run
 * auto, idle or manual trades, and it follows the progress of one trade. It sells goods by taking
 * them out of containers and paying the money. It accepts harvest deliveries by reserving empty
 * containers, raises a no-stock alert, and drives the product panel selection and the music played
 * inside. Init must run before anything else, because it sets Building and GoodsHolder; DeInit
 * unhooks every subscription Init and AddCashbox made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Linq;
using Core.Audio;
using Core.Messaging;
using DeliverySystem;
using GameConstants;
using InventorySystem.Models;
using NotificationScripts;
using PlantsModels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One instance serves as the building behaviour, the delivery destination, the goods owner and an
/// alert provider, so the same object is passed to cashboxes as their owner and used as the sender
/// of bus messages.
/// </summary>
public class SellHouseBehaviourController : IAlertEventsProvider, IBuildingBehaviour, IBuildingBehaviourController,
    IDeInitializable, IStateOwner<BuildingBehaviourState>, DeliverySystem.IHarvestDeliveryDestination,
    IGoodsOwnerComponent, ISellHouseBehaviour, IController<BuildingBehaviourState, IBuildingController>
{
    /// <summary>
    /// Raised after every container change; listeners then ask ContainsType which alerts apply.
    /// </summary>
    public event System.Action AlertsChanged;

    private GameTimer _timer;
    /// <summary>
    /// Cashboxes running an auto trade; a HashSet ignores repeated adds, so a cashbox reporting the
    /// same behaviour twice is stored once.
    /// </summary>
    private readonly HashSet<CashboxController> _inAutoTrading = new HashSet<CashboxController>();
    private readonly HashSet<CashboxController> _inIdleTrading = new HashSet<CashboxController>();
    /// <summary>
    /// Holds at most one cashbox in manual trading; while it is set, UpdateTradingState stops
    /// following progress.
    /// </summary>
    private readonly Property<CashboxController> _inManualTrading = new Property<CashboxController>();
    /// <summary>
    /// Mirrors StateProgress of the followed trade and drops back to 0 when following stops.
    /// </summary>
    private readonly FloatProperty _closestTradingProgress = new FloatProperty();
    /// <summary>
    /// Restarted for 300 seconds each time auto or idle trading starts; when it runs out,
    /// OnTimerFinished posts a message.
    /// </summary>
    private GameTimer _customerTimer = new GameTimer();

    /// <summary>
    /// The trade whose progress is followed; null whenever StopTradingProgress has run.
    /// </summary>
    private TradeController _closestTrading;

    /// <summary>
    /// The cast uses 'as', so a state of another type arrives in Init as null.
    /// </summary>
    void IController<BuildingBehaviourState, IBuildingController>.Init(BuildingBehaviourState state,
        IBuildingController building)
    {
        Init(state as SellBehaviourState, building);
    }

    public IBuildingController Building { get; private set; }

    public BuildingGoodsHolder GoodsHolder { get; private set; }

    /// <summary>
    /// Order matters: GetWorkingPlacesByGroup slices this list by index into per-level groups.
    /// </summary>
    private readonly ObservableCollection<CashboxController> _cashboxes = new ObservableCollection<CashboxController>();

    /// <summary>
    /// Starts with this instance and gains each cashbox and container as it is created, so
    /// listeners see every alert source in one collection.
    /// </summary>
    private readonly ObservableCollection<IAlertEventsProvider> _alertProviders =
        new ObservableCollection<IAlertEventsProvider>();

    private readonly EList<WeedContainerController, IWeedContainerController> _containers =
        new EList<WeedContainerController, IWeedContainerController>();

    /// <summary>
    /// Registers itself first so its own NoStock alert is part of AlertProviders from the start.
    /// </summary>
    public SellHouseBehaviourController()
    {
        _alertProviders.Add(this);
    }

    #region Public Properties
    public IReadOnlyProperty<float> ClosestTradingProgress
    {
        get { return _closestTradingProgress; }
    }

    public IReadOnlyProperty<CashboxController> InManualTrading
    {
        get { return _inManualTrading; }
    }

    public IObservableReadonlyCollection<CashboxController> Cashboxes
    {
        get { return _cashboxes; }
    }

    public IReadonlyList<IWeedContainerController> Containers
    {
        get { return _containers; }
    }

    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders
    {
        get { return _alertProviders; }
    }

    public IReadOnlyProperty<bool> CanReceiveHarvest { get { return _canReceiveHarvest; } }
    #endregion


    #region Commands for Sellhouse

    /// <summary>
    /// When the cashbox has no behaviour or its behaviour is Done, the cashbox is removed from
    /// whichever set holds it; if neither set holds it, the manual slot is cleared without checking
    /// which cashbox it contains.
    /// </summary>
    private void Cashbox_OnStateChanged(CashboxController cashbox)
    {
        var cashboxTradingAction = cashbox.Trading.CurrentBehaviour;

        if (cashboxTradingAction is null || cashboxTradingAction.State == TradingBehaviour.States.Done)
        {
            if (_inAutoTrading.Contains(cashbox))
                _inAutoTrading.Remove(cashbox);
            else if (_inIdleTrading.Contains(cashbox))
                _inIdleTrading.Remove(cashbox);
            else
                _inManualTrading.Set(null);
        }
        else switch (cashboxTradingAction)
        {
            case IdleTradingBehaviour _:
                _inIdleTrading.Add(cashbox);
                break;
            case AutoTradingBehaviour _:
                _inAutoTrading.Add(cashbox);
                break;
            case ManualTradingBehaviour _:
                _inManualTrading.Set(cashbox);
                break;
        }

        UpdateTradingState();
    }

    /// <summary>
    /// Manual trading takes priority: while any cashbox trades manually, no progress is shown, even
    /// if auto or idle trades run.
    /// </summary>
    void UpdateTradingState()
    {
        if (_inManualTrading.Value != null)
            StopTradingProgress();
        else if (_inAutoTrading.Any() || _inIdleTrading.Any())
            StartTradingProgress();
        else
            StopTradingProgress();
    }

    /// <summary>
    /// Counts the non-null entries of Building.Items; e.g. items [a, null, b] post the message with
    /// 2.
    /// </summary>
    private void OnTimerFinished()
    {
        var nonEmptyWeedContainerCount = 0;
        
        foreach (var box in Building.Items)
        {
            if (box != null)
                nonEmptyWeedContainerCount++;
        }
            
        Messaging.GlobalMessageBus.Post(this, new CustomersDontEnterTheShopMessage(nonEmptyWeedContainerCount));
    }

    private void StartTradingProgress()
    {
        // Unsubscribing before subscribing again keeps the handler attached exactly once across
        // repeated starts.
        _customerTimer.OnTimerEndedEvent -= OnTimerFinished;
        
        if (_customerTimer.IsRunning)
            _customerTimer.Reset();
        
        _customerTimer.Start(300f);
        _customerTimer.OnTimerEndedEvent += OnTimerFinished;

        // The followed trade is picked once and kept while its cashbox still trades, even if other
        // cashboxes start later.
        if (_closestTrading != null && (_inAutoTrading.Any(c => c.Trading == _closestTrading) ||
                                        _inIdleTrading.Any(c => c.Trading == _closestTrading))) return;

        // Drops the old subscription and resets progress to 0 before switching to a new trade.
        StopTradingProgress();

        // The caller guarantees that one of the sets is non-empty, so a trade is found here.
        _closestTrading = GetClosestTrading();
        _closestTrading.StateProgress.ValueChanged += ClosestTrading_Progress_ValueChanged;
    }

    private void StopTradingProgress()
    {
        if (_closestTrading == null) return;

        _closestTrading.StateProgress.ValueChanged -= ClosestTrading_Progress_ValueChanged;
        _closestTrading = null;
        _closestTradingProgress.Set(0);
    }

    private void ClosestTrading_Progress_ValueChanged(float value)
    {
        _closestTradingProgress.Set(value);
    }

    public void StartManualTrading()
    {
        StartTrading(TradeController.TradingTypes.Manual);
    }

    public void StartIdleTrading()
    {
        StartTrading(TradeController.TradingTypes.Idle);
    }

    /// <summary>
    /// Restarts the followed trade under another trading type. The customer and the staff flag are
    /// read before StopTrading, so the restart uses the values the trade had.
    /// </summary>
    private void StartTrading(TradeController.TradingTypes type)
    {
        var trading = _closestTrading;
        var customer = trading.Customer;
        var hasStuff = trading.Staff != null;

        trading.StopTrading(TradeResults.None, true);
        trading.StartTrading(customer, type, hasStuff);
    }

    /// <summary>
    /// Auto trades are preferred over idle ones; which cashbox comes first within a HashSet is not
    /// defined. Returns null when both sets are empty.
    /// </summary>
    private TradeController GetClosestTrading()
    {
        if (_inAutoTrading.Any())
            return _inAutoTrading.First().Trading;

        if (_inIdleTrading.Any())
            return _inIdleTrading.First().Trading;

        return null;
    }
    #endregion

    #region API
    /// <summary>
    /// Saved cashbox states fill the first slots and the rest start empty; e.g. 3 level slots with
    /// 1 saved state gives 1 restored and 2 empty cashboxes.
    /// </summary>
    public void Init(SellBehaviourState state, IBuildingController building)
    {
        Building = building;
        Building.Look.ValueChanged += BuildingLookChanged;

        // GoodsHolder must exist before AddSellContainer runs, because each container adds its
        // harvest to it.
        GoodsHolder = new BuildingGoodsHolder();
        GoodsHolder.OnGoodsInfoChangedEvent += GoodsHolder_OnGoodsInfoChangedEvent;
        GoodsHolder.OnPanelVisibilityChangedEvent += GoodsHolder_OnPanelVisibilityChangedEvent;

        for (int i = 0; i < CurrentLevelInfo.CashboxesCount; i++)
        {
            var cashboxState = state.Cashboxes.Count > i
                ? state.Cashboxes[i]
                : CashboxState.CreateEmpty();
            AddCashbox(cashboxState);
        }

        // The container count comes from static data for the Sell building type, not from the
        // level; saved containers beyond that count are ignored.
        var containersCount = Game.Controller.StaticData.City.BuildingsStats.InitialData.MaxContainersData[BuildingConstants.BuildingType.Sell];
        for (int i = 0; i < containersCount; i++)
        {
            if (state.WeedContainers != null && state.WeedContainers.Count > i)
                AddSellContainer(state.WeedContainers[i]);
            else
                CreateEmptyContainer();
        }

        // Sets CanReceiveHarvest and posts the initial overfilled state once all containers exist.
        UpdateAvailableSpace();

        NotificationCenter.Instance.AddObserver(HandleBoxTappedEvent, "BoxWasTappedNotification", true);
    }

    /// <summary>
    /// Building becomes null here, so methods that read it, such as SaleGoods or CurrentLevelInfo,
    /// need a new Init before use.
    /// </summary>
    public void DeInit()
    {
        StopTradingProgress();
        _customerTimer.OnTimerEndedEvent -= OnTimerFinished;
        if (_customerTimer.IsRunning)
            _customerTimer.Reset();

        Building.Look.ValueChanged -= BuildingLookChanged;
        Building = null;

        GoodsHolder.OnGoodsInfoChangedEvent -= GoodsHolder_OnGoodsInfoChangedEvent;
        GoodsHolder.OnPanelVisibilityChangedEvent -= GoodsHolder_OnPanelVisibilityChangedEvent;

        foreach (var container in _containers)
        {
            container.Changed -= OnWeedContainerChanged;
        }
        _containers.Clear();

        foreach (var cashbox in _cashboxes)
        {
            cashbox.OnStateChanged -= Cashbox_OnStateChanged;
        }

        NotificationCenter.Instance.RemoveObserver(HandleBoxTappedEvent, "BoxWasTappedNotification");
    }

    /// <summary>
    /// Only container states are written; cashbox states are not part of the returned state.
    /// </summary>
    public BuildingBehaviourState GetState()
    {
        var containerStates = _containers
            .Select(c => c.GetState())
            .ToList();

        return new SellBehaviourState
        {
            WeedContainers = containerStates,
        };
    }

    /// <summary>
    /// Cashboxes are split evenly by level using integer division. E.g. 6 cashboxes at level 3 give
    /// 2 per group, so group 1 yields indexes 2 and 3.
    /// </summary>
    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        // Adds cashboxes first if the level has grown since the last call.
        CheckBuildingLevelChanged();
        int level = Building.Level.Value;

        // Levels below 1 and groups above the level yield nothing.
        if (level < 1 || group > level) yield break;

        int inGroupCount = CurrentLevelInfo.CashboxesCount / level;
        int sIndex = inGroupCount * group;
        int eIndex = sIndex + inGroupCount;

        for (int i = sIndex; i < eIndex; i++)
        {
            if (_cashboxes.Count > i)
            {
                yield return _cashboxes[i];
            }
            else
            {
                // An index past the list is logged and skipped, so the group is shorter than
                // expected.
                Debug.LogError($"{Building.DisplayName}: No cashbox for group {group}");
            }
        }
    }

    /// <summary>
    /// An empty strain name matches any non-empty container; otherwise the container's strain name
    /// must match exactly.
    /// </summary>
    public bool HasWeed(string plantStraint = "")
    {
        for (int i = 0; i < _containers.Count; i++)
        {
            WeedContainerController container = _containers[i];

            if (!container.IsEmpty && string.IsNullOrEmpty(plantStraint))
                return true;

            if (!container.IsEmpty && !string.IsNullOrEmpty(plantStraint) && container.PlantStrainName == plantStraint)
                return true;
        }
        return false;
    }
    #endregion

    #region Internal Logic

    /// <summary>
    /// Looked up from static data on every read, by building type and current level, so it follows
    /// level changes. A missing entry is logged before use.
    /// </summary>
    private BuildingBehaviourType.SellHouseLevelInfo CurrentLevelInfo
    {
        get
        {
            var type = Game.Controller.StaticData.City.GetBuildingBehaviour(Building.Type);

            if (type == null)
            {
                Debug.LogErrorFormat("Can't find building behaviour for {0}", Building.DisplayName);
            }

            var info = type.GetLevelInfo(Building.Level.Value) as BuildingBehaviourType.SellHouseLevelInfo;

            if (info == null)
            {
                Debug.LogErrorFormat("Can't find level info for {0}", Building.DisplayName);
            }

            return info;
        }
    }

    /// <summary>
    /// Only adds cashboxes: if the level needs fewer than exist, the difference is negative and the
    /// loop does not run.
    /// </summary>
    private void CheckBuildingLevelChanged()
    {
        int cashboxesToAdd = CurrentLevelInfo.CashboxesCount - _cashboxes.Count;
        for (int i = 0; i < cashboxesToAdd; i++)
        {
            AddCashbox(null);
        }
    }

    /// <summary>
    /// A null state, as passed by CheckBuildingLevelChanged, becomes an empty cashbox state.
    /// </summary>
    private void AddCashbox(CashboxState state)
    {
        CashboxState resultState = state != null ? state : CashboxState.CreateEmpty();

        var cashbox = CashboxController.Create(resultState, Building, this);
        cashbox.OnStateChanged += Cashbox_OnStateChanged;

        _alertProviders.Add(cashbox);
        _cashboxes.Add(cashbox);
    }

    /// <summary>
    /// Adds the container to the list, the alert providers and the change events, and puts its
    /// current contents into GoodsHolder, so both views start in step.
    /// </summary>
    private WeedContainerController AddSellContainer(WeedContainerState weedState)
    {
        var container = WeedContainerController.Create(weedState);
        container.SetBuildingType(WeedContainerBuildingTypes.Sellhouse);
        _containers.Add(container);
        _alertProviders.Add(container);
        container.Changed += OnWeedContainerChanged;

        Harvest harvest = container.AsHarvest();
        GoodsHolder.AddGoods(harvest);
        return container;
    }

    public IWeedContainerController CreateEmptyContainer()
    {
        var state = WeedContainerState.CreateDefault();
        return AddSellContainer(state);
    }

    public bool HasGoods(PlantStrain demand)
    {
        return GoodsHolder.HasGoods(demand);
    }

    public bool HasGoods()
    {
        return GoodsHolder.HasGoods();
    }

    public Goods GetGoods(PlantStrain demand)
    {
        return GoodsHolder.GetGoods(demand);
    }

    public bool CanSaleGoods(SaleContext saleContext, float additionalChanceOfSuccess = 0)
    {
        return GoodsHolder.CanSaleGoods(saleContext, additionalChanceOfSuccess);
    }

    /// <summary>
    /// GoodsHolder removes the amount first; the same amount is then taken from containers. Each
    /// pass picks the unreserved container of the customer's demanded strain with the fewest loaded
    /// cells. E.g. selling 5 when that container holds 3 takes 3, and the loop repeats for the
    /// remaining 2.
    /// </summary>
    public int SaleGoods(SaleContext saleContext)
    {
        int deletedAmount = GoodsHolder.SaleGoods(saleContext);
        int toSaleAmount = deletedAmount;

        // Zero or a negative result returns at once, so no container changes and no money is paid.
        if (deletedAmount <= 0) return deletedAmount;

        // Effects are shown only when the building is viewed from inside and it is the interior
        // currently open.
        bool inBuildingInterior = Building.Look.Value == BuildingConstants.BuildingLook.Inside && ReferenceEquals(Game.Controller.City.CurrentInterrior.Value, Building);
        // E.g. 4 items at 25 each give a total of 100.
        var totalPrice = saleContext.PerItemPrice * deletedAmount;
        
        int containersCountWithHarvest = 0;
        while (toSaleAmount > 0)
        {
            IWeedContainerController container = null;
            foreach (var weedContainerController in _containers)
            {
                if (weedContainerController == null || weedContainerController.PlantStrain == null ||
                    weedContainerController.PlantStrain.Value == null) continue;
                
                if (weedContainerController.PlantStrain.Value.StrainName == saleContext.Customer.Demand.Strain.StrainName && !weedContainerController.Reserved.Value)
                {
                    if (container == null || container.LoadedCells > weedContainerController.LoadedCells)
                        container = weedContainerController;
                }
            }

            Harvest containerHarvest = container.AsHarvest();
            var takeAmount = Mathf.Min(toSaleAmount, containerHarvest.Amount);
            
            Harvest toDelete = new Harvest(containerHarvest.PlantStrain, takeAmount);
            container.DeleteHarvest(toDelete);

            toSaleAmount -= takeAmount;

            if (inBuildingInterior)
            {
                SendStrainAnimationNotification(takeAmount, container, containerHarvest.PlantStrain);
            }

            containersCountWithHarvest++;
        }

        // The goods info is refreshed here only when more than one container was touched.
        if (containersCountWithHarvest > 1)
        {
            UpdateGoodsInfo();
        }
        // Inside, the payment is shown as a money animation and a sound rather than being added to
        // the wallet here; outside, the wallet is credited directly.
        if (inBuildingInterior)
        {
            SendMoneyAnimationNotification(totalPrice, saleContext.Customer);
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Payment", false, 0f);
        }
        else
        {
            Game.Controller.User.Wallet.Add(totalPrice);
        }

        return deletedAmount;
    }
    #endregion

    #region IHarvestDeliveryDestination

    /// <summary>
    /// One container is reserved per delivery token, from DeliveryBegan until DeliveryFinished.
    /// </summary>
    private readonly Dictionary<HarvestDeliveryToken, WeedContainerController> _reservedContainers =
        new Dictionary<HarvestDeliveryToken, WeedContainerController>();

    private readonly BoolProperty _canReceiveHarvest = new BoolProperty();

    /// <summary>
    /// Having no containers at all counts as free space. The overfilled message is posted on every
    /// call, not only when the flag changes.
    /// </summary>
    private void UpdateAvailableSpace()
    {
        bool emptyContainerFound = _containers.Count == 0;
        foreach (var container in _containers)
        {
            if (container.IsEmpty)
            {
                emptyContainerFound = true;
                break;
            }
        }

        if (emptyContainerFound)
        {
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(this, false));
        }
        else
        {
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(this, true));
        }

        _canReceiveHarvest.Set(emptyContainerFound);
    }

    /// <summary>
    /// Returns false for a token that already holds a reservation or when no empty, unreserved
    /// container exists; otherwise reserves the first such container.
    /// </summary>
    public bool DeliveryBegan(HarvestDeliveryToken token)
    {
        if (_reservedContainers.ContainsKey(token))
            return false;

        foreach (var container in _containers)
        {
            if (container.IsEmpty && !container.Reserved.Value)
            {
                _reservedContainers[token] = container;
                container.Reserve(token);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With a reservation, the reservation is released and the harvest is recorded in GoodsHolder.
    /// Without one, the harvest goes into the first empty container; if none is empty,
    /// default(Harvest) is returned.
    /// </summary>
    public Harvest DeliveryFinished(HarvestDeliveryToken token)
    {
        Harvest harvest = token.HarvestSent;

        if (_reservedContainers.TryGetValue(token, out WeedContainerController reservedContainer))
        {
            _reservedContainers.Remove(token);

            reservedContainer.ReleaseReservation(token);
            GoodsHolder.AddGoods(harvest);
            UpdateGoodsInfo();
            return harvest;
        }

        foreach (var container in _containers)
        {
            if (container.IsEmpty)
            {
                container.AddHarvest(harvest);
                GoodsHolder.AddGoods(harvest);
                UpdateGoodsInfo();
                return harvest;
            }
        }
        return default(Harvest);
    }

    public CityObjectIdentifier GetCityIdentifier()
    {
        return CityBuildingBehaviourIdentifier.Create(this);
    }
    #endregion

    /// <summary>
    /// The sender is cast directly, so a notification from a non-container sender throws. Taps on
    /// containers without a strain are ignored.
    /// </summary>
    private void HandleBoxTappedEvent(Notification notification)
    {
        IWeedContainerController containerView = (IWeedContainerController)notification.Sender;
        if (containerView.PlantStrain.Value == null)
            return;

        foreach (var containerController in _containers)
        {
            // Matching by reference makes sure only this building's own containers are selected.
            if (object.ReferenceEquals(containerController, containerView))
            {
                GoodsHolder.ShowProductSalesPanel(containerController.PlantStrain.Value);
                _selectedBox = containerController;
                _selectedBox.Select(true);
                break;
            }
        }

        // Posts a warning after a tap whenever no container is empty.
        if (_containers.Find(c => c.IsEmpty) == null)
        {
            Messaging.GlobalMessageBus.Post(this, new NoFreeSpaceInStockMessage());
        }
    }

    /// <summary>
    /// Keeps goods info, free space and alerts in step after any change to a container.
    /// </summary>
    private void OnWeedContainerChanged(WeedContainerController container)
    {
        UpdateGoodsInfo();
        UpdateAvailableSpace();
        RaiseAlertChanged();
    }

    public void UpdateGoodsInfo()
    {
        // Reserved containers are left out, so goods waiting on a delivery are not offered for
        // sale.
        GoodsHolder.UpdateGoodsInfo(_containers.AsInterfaceReadonly().Where(c => !c.Reserved.Value).Cast<IHarvestHolder>());
    }

    /// <summary>
    /// NoStock is the only alert type this object reports.
    /// </summary>
    public bool ContainsType(BuildingAlerts.AlertType type)
    {
        if (type == BuildingAlerts.AlertType.NoStock && IsNoStock())
            return true;
        return false;
    }

    public void RaiseAlertChanged()
    {
        if (AlertsChanged != null)
            AlertsChanged();
    }

    /// <summary>
    /// True when every container is empty, including when there are none.
    /// </summary>
    private bool IsNoStock()
    {
        bool empty = true;
        foreach (var container in _containers)
        {
            if (!container.IsEmpty)
            {
                empty = false;
                break;
            }
        }

        return empty;
    }

    #region Inside Building Buttons
    // Products table buttons
    /// <summary>
    /// This method set up a flag of visibility for each container.
    /// </summary>
    private void GoodsHolder_OnPanelVisibilityChangedEvent(bool isVisible)
    {
        // When the panel is hidden every container is deselected; when it is shown, only the
        // selected box stays selected.
        for (int i = 0; i < _containers.Count; i++)
        {
            if (isVisible && _containers[i].Equals(_selectedBox))
            {
                _containers[i].Select(true);
            }
            else
            {
                _containers[i].Select(false);
            }
        }
    }

    /// <summary>
    /// Set by a box tap or by panel navigation; read by both panel handlers.
    /// </summary>
    private WeedContainerController _selectedBox;

    /// <summary>
    /// This method set up a flag of visibility for each container and return a product to draw in the table.
    /// </summary>
    private PlantStrain GoodsHolder_OnGoodsInfoChangedEvent(BuildingGoodsHolder.GoodsDirection direction)
    {
        // Builds a rotated order starting next to the current box. With 4 containers and the
        // current at index 1, Next gives 2,3,0,1 and Previous gives 0,3,2,1. If the current box is
        // not in the list (index -1), Next gives 0 to 3 and Previous gives 3 down to 0.
        var sortedContainers = new List<WeedContainerController>(_containers.Count);
        var indexOfCurrentContainer = _containers.IndexOf(_selectedBox);

        switch (direction)
        {
            case BuildingGoodsHolder.GoodsDirection.Next:
                for (int i = indexOfCurrentContainer + 1; i < _containers.Count; i++)
                {
                    sortedContainers.Add(_containers[i]);
                }
                for (int i = 0; i <= indexOfCurrentContainer; i++)
                {
                    sortedContainers.Add(_containers[i]);
                }
                break;

            case BuildingGoodsHolder.GoodsDirection.Previous:
                for (int i = indexOfCurrentContainer - 1; i >= 0; i--)
                {
                    sortedContainers.Add(_containers[i]);
                }
                for (int i = _containers.Count - 1; i >= Mathf.Max(indexOfCurrentContainer, 0); i--)
                {
                    sortedContainers.Add(_containers[i]);
                }
                break;

            // Any other direction leaves the list empty, so the selection stays as it is.
            default:
                break;
        }

        bool isCurrentElementSelected = false;
        // The first container in that order with a strain name becomes selected and all others are
        // deselected; if none has a strain, _selectedBox stays unchanged.
        for (int i = 0; i < sortedContainers.Count; i++)
        {
            if (!isCurrentElementSelected && !string.IsNullOrEmpty(sortedContainers[i].PlantStrainName))
            {
                _selectedBox = sortedContainers[i];
                _selectedBox.Select(true);
                isCurrentElementSelected = true;
            }
            else
            {
                sortedContainers[i].Select(false);
                continue;
            }
        }

        // Needs _selectedBox to be set, which a box tap or a successful pass above does.
        return _selectedBox.PlantStrain.Value;
    }
    #endregion Inside Building Buttons

    /// <summary>
    /// Only switching to the inside view changes the audio; leaving it does nothing here.
    /// </summary>
    private void BuildingLookChanged(BuildingConstants.BuildingLook buildingLook)
    {
        bool isInside = buildingLook == BuildingConstants.BuildingLook.Inside;
        if (isInside)
        {
            PlayInsideMusic();
        }
    }

    /// <summary>
    /// Fades out music and noise over 0.5 seconds, then loops the first configured inside music and
    /// noise keys; empty or missing keys leave that channel silent.
    /// </summary>
    private void PlayInsideMusic()
    {
        var audioManager = MonoSingleton<ViewController>.Instance.AudioManager;
        audioManager.MusicChannel.Stop(0.5f);
        audioManager.NoiseChannel.Stop(0.5f);

        if (Building.Type.audioSettings != null)
        {
            string InsideMusicKey = Building.Type.audioSettings.InsideMusicKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(InsideMusicKey))
            {
                audioManager.MusicChannel.Play(InsideMusicKey, true, 0.5f);
            }

            string InsideNoiseKey = Building.Type.audioSettings.InsideNoiseKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(InsideNoiseKey))
            {
                audioManager.NoiseChannel.Play(InsideNoiseKey, true, 0.5f);
            }
        }
    }

    public override string ToString()
    {
        var id = Building == null ? "<none>" : Building.Id;
        return "SellhouseBC|" + id;
    }

    /// <summary>
    /// Lifts the money animation 5.5 units above the customer's position.
    /// </summary>
    private readonly Vector3 _customerAnimtionOffset = new Vector3(0f, 5.5f, 0f);

    /// <summary>
    /// A null customer places the animation at the origin plus the offset.
    /// </summary>
    private void SendMoneyAnimationNotification(int totalPrice, CustomerContext customer)
    {
        var parameters = new Hashtable();
        parameters.Add("animationType", eProcessResultAnimationType.Money);
        parameters.Add("value", totalPrice);
        var position = customer == null ? Vector3.zero : customer.Position.Value;
        position += _customerAnimtionOffset;
        parameters.Add("position", position);

        var notification = new Notification(this, parameters);
        NotificationCenter.Instance.PostNotification("ProcessResultAnimationNotification", notification);
    }

    /// <summary>
    /// Lifts the strain animation 1 unit above the container.
    /// </summary>
    private readonly Vector3 _boxAnimtionOffset = new Vector3(0f, 1f, 0f);

    /// <summary>
    /// Posts the amount taken and the strain on the same notification channel as the money
    /// animation.
    /// </summary>
    private void SendStrainAnimationNotification(int valueToDelete, IWeedContainerController box, PlantStrain strain)
    {
        var parameters = new Hashtable();
        parameters.Add("animationType", eProcessResultAnimationType.Strain);
        parameters.Add("value", valueToDelete);
        var position = box.Position.Value + _boxAnimtionOffset;
        parameters.Add("position", position);
        parameters.Add("StrainKey", strain);

        var notification = new Notification(this, parameters);
        NotificationCenter.Instance.PostNotification("ProcessResultAnimationNotification", notification);
    }
}
