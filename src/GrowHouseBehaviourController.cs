/*
 * Runs a grow-house building: it keeps its planters and weed containers, moves harvests from
 * planters into containers, and sends full containers along the city's grow-house-to-warehouse
 * delivery link. Init must run first; it builds planters and containers from the saved state,
 * creates the goods holder and subscribes to staff, look and box-tap events, and DeInit undoes
 * part of that. Container, staff and delivery-token events feed back into UpdateDeliveryState.
 * That method works out the delivery state and delivery type shared with every container. GetState
 * turns the planters and containers back into a savable state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using System.Linq;
using Core;
using Core.Audio;
using Core.Messaging;
using DependecyInjection;
using DeliverySystem;
using NotificationScripts;
using PlantsModels;
using UnityEngine;

public class GrowHouseBehaviourController : IAlertEventsProvider, IBuildingBehaviour,
    IBuildingBehaviourController, IDeInitializable, IPlanterOwner, IStateOwner<BuildingBehaviourState>,
    IHarvestDeliveryStateOwner, IGrowHouseBehaviour
{
    /// <summary>
    /// Set from outside; used as the destination of every harvest pickup message posted by
    /// DropHarvestPickup.
    /// </summary>
    public IPositionable PickUpTarget;
    
    /// <summary>
    /// Holds this controller plus every planter added through AddPlanter and every container, so
    /// alert checks cover the whole building.
    /// </summary>
    private readonly ObservableCollection<IAlertEventsProvider> _alertProviders =
        new ObservableCollection<IAlertEventsProvider>();
    
    private readonly EObservableCollection<PlanterController, IPlanterController> _planters =
        new EObservableCollection<PlanterController, IPlanterController>();

    private readonly EList<WeedContainerController, IWeedContainerController> _containers =
        new EList<WeedContainerController, IWeedContainerController>();

    private readonly Property<HarvestDeliveryStates> _deliveryState = new Property<HarvestDeliveryStates>();

    /// <summary>
    /// Raised only while ExecuteDelivery runs, so events fired during the delivery call don't
    /// recompute the delivery state halfway through.
    /// </summary>
    private bool _deliveryUpdateBlocker;
    /// <summary>
    /// Container last chosen by a box tap or by cycling in the goods panel; null until one of those
    /// happens.
    /// </summary>
    private WeedContainerController _selectedContainer;
    /// <summary>
    /// Last delivery type pushed to the containers; UpdateDeliveryState compares against it to
    /// avoid pushing the same type again.
    /// </summary>
    private WeedContainerDeliveryTypes _deliveryType;

    void IController<BuildingBehaviourState, IBuildingController>.Init(BuildingBehaviourState state,
        IBuildingController building)
    {
        // The `as` cast yields null for any state that is not a GrowBehaviourState, and Init then
        // stops after storing the building.
        Init(state as GrowBehaviourState, building);
    }

    public IBuildingController Building { get; private set; }
    public BuildingGoodsHolder GoodsHolder { get; private set; }

    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders
    {
        get { return _alertProviders; }
    }

    public IEnumerable<IWorkingPlace> WorkingPlaces
    {
        get { return _planters.Cast<IWorkingPlace>(); }
    }

    public IEmployee DeliveryPerformer { get; private set; }

    public IObservableReadonlyCollection<IPlanterController> Planters
    {
        get { return _planters; }
    }

    public IReadonlyList<IWeedContainerController> Containers
    {
        get { return _containers; }
    }

    public IReadOnlyProperty<HarvestDeliveryStates> DeliveryState
    {
        get { return _deliveryState; }
    }

    public event Action AlertsChanged;

    public void Init(GrowBehaviourState state, IBuildingController building)
    {
        Building = building;
        // With no state, nothing else is set up, GoodsHolder stays null and DeInit later returns
        // at once.
        if (state == null) return;

        _alertProviders.Add(this);

        for (int i = 0; i < CurrentLevelInfo.PlantersCount; i++)
        {
            // Saved planter states beyond the current level's planter count are ignored; missing
            // ones become empty planters.
            PlanterState pState = state.Planters.Count > i ? state.Planters[i] : PlanterState.CreateEmpty();
            AddPlanter(pState);
        }

        // Container count comes from static data keyed by the Manufacture building type, not from
        // the save; extra saved containers are dropped and missing ones are created empty.
        var maxContainersCount = Game.Controller.StaticData.City.BuildingsStats.InitialData
            .MaxContainersData[GameConstants.BuildingConstants.BuildingType.Manufacture];

        for (int i = 0; i < maxContainersCount; i++)
        {
            if (state.WeedContainers != null && state.WeedContainers.Count > i)
            {
                AddWeedContainer(state.WeedContainers[i]);
            }
            else
            {
                CreateEmptyContainer();
            }
        }

        // Created only after the containers exist, and UpdateGoods below then fills it from them.
        GoodsHolder = new BuildingGoodsHolder();
        GoodsHolder.OnGoodsInfoChangedEvent += GoodsHolder_OnGoodsInfoChangedEvent;
        GoodsHolder.OnPanelVisibilityChangedEvent += GoodsHolder_OnPanelVisibilityChangedEvent;

        Building.Staff.CollectionChanged += BuildingStaff_OnCollectionChanged;
        Building.Look.ValueChanged += BuildingLookChanged;

        // Existing staff need their post subscription here; staff added later are subscribed by
        // BuildingStaff_OnCollectionChanged.
        foreach (var employee in Building.Staff.EnumerateValues())
        {
            var posted = employee;
            if (posted != null)
            {
                posted.Human.Post.Changed += ReorderStaff;
            }
        }

        UpdateGoods();
        // Picks the delivery performer, which decides the delivery type computed next.
        ReorderStaff();
        UpdateDeliveryState();
        NotificationCenter.Instance.AddObserver(HandleBoxTappedEvent, "BoxWasTappedNotification", true);
    }

    public void DeInit()
    {
        // A null goods holder means Init stopped early, so there are no subscriptions to remove.
        if (GoodsHolder == null) return;
        GoodsHolder.OnGoodsInfoChangedEvent -= GoodsHolder_OnGoodsInfoChangedEvent;
        GoodsHolder.OnPanelVisibilityChangedEvent -= GoodsHolder_OnPanelVisibilityChangedEvent;

        _containers.Clear();
        foreach (var planter in _planters)
        {
            planter.IsSelected.SChanged -= Planter_IsSelected_SChanged;
        }

        Building.Staff.CollectionChanged -= BuildingStaff_OnCollectionChanged;
        NotificationCenter.Instance.RemoveObserver(HandleBoxTappedEvent, "BoxWasTappedNotification");
    }

    /// <summary>
    /// Being an iterator, none of this runs, including the planter top-up, until the result is
    /// enumerated. Groups are zero-based slices of equal size: with 6 planters at level 3, each
    /// group has 6/3 = 2 planters and group 1 gives indices 2 and 3.
    /// </summary>
    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        CheckBuildingLevelChanged();

        int level = Building.Level.Value;
        // A group number above the level, or a level below 1, yields nothing.
        if (level < 1 || group > level) yield break;

        int inGroupCount = CurrentLevelInfo.PlantersCount/level;
        int sIndex = inGroupCount*group;
        int eIndex = sIndex + inGroupCount;

        for (int i = sIndex; i < eIndex; i++)
        {
            // Indices past the planter list are logged as errors instead of being yielded.
            if (i < _planters.Count)
                yield return _planters[i];
            else
                Debug.LogError(Building.DisplayName + ": No planter for group " + group);
        }
    }

    /// <summary>
    /// Does nothing while a delivery is being executed; ExecuteDelivery calls it again once the
    /// blocker is cleared.
    /// </summary>
    public void UpdateDeliveryState()
    {
        if (_deliveryUpdateBlocker) return;

        var prevDeliveryType = _deliveryType;

        bool alternativeLinkage;
        _deliveryState.Set(GetDeliveryState(out alternativeLinkage));

        // With no staff member acting as performer, containers get an automatic delivery type
        // aimed at the shop when the alternative link is set, otherwise at the warehouse; with a
        // performer, container-side delivery is disabled.
        if (DeliveryPerformer == null)
        {
            _deliveryType = alternativeLinkage
                ? WeedContainerDeliveryTypes.GrowhouseToShopAndAuto
                : WeedContainerDeliveryTypes.GrowhouseToWarehouseAndAuto;
        }
        else
        {
            _deliveryType = WeedContainerDeliveryTypes.Disable;
        }

        // Only a change of type is pushed to the containers; new containers take the current type
        // when AddWeedContainer creates them.
        if (_deliveryType == prevDeliveryType) return;
        for (int i = 0; i < _containers.Count; i++)
        {
            _containers[i].SetManualDeliveringType(_deliveryType);
        }
    }
    

    /// <summary>
    /// Checks run in order: missing resolver or missing warehouse link, then a destination that
    /// can't accept, then whether any non-null container can deliver. The out flag is only read
    /// from the controller once a link is confirmed.
    /// </summary>
    private HarvestDeliveryStates GetDeliveryState(out bool alternativeLinkage)
    {
        alternativeLinkage = false;

        var deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();
        if (deliveryController == null || !deliveryController.GrowhouseToWarehouse.IsLinked(this))
        {
            return HarvestDeliveryStates.NoDeliveryLink;
        }

        alternativeLinkage = deliveryController.IsAlternativeLinked(this);
        if (!deliveryController.GrowhouseToWarehouse.CanDeliver(this))
        {
            return HarvestDeliveryStates.DestinationStorageIsNotReady;
        }

        bool totalCanDeliver = false;
        for (int i = 0; i < _containers.Count; i++)
        {
            if (_containers[i] != null)
            {
                totalCanDeliver = totalCanDeliver || _containers[i].CanDeliver;
            }
        }

        return totalCanDeliver ? HarvestDeliveryStates.DeliveryAvailable : HarvestDeliveryStates.NothingToDeliver;
    }

	private void CheckBuildingLevelChanged()
	{
		// Only ever adds planters; when the level needs fewer than exist the difference is
		// negative and the loop doesn't run.
		var plantersForNew = CurrentLevelInfo.PlantersCount - _planters.Count;
		for(int i = 0; i < plantersForNew; i++)
		{
			AddPlanter(null);
		}
	}

    /// <summary>
    /// A null state gives an empty planter. The planter gets the selection handler and joins the
    /// alert providers.
    /// </summary>
    private void AddPlanter(PlanterState state)
    {
        var planterState = state ?? PlanterState.CreateEmpty();
        var planter = PlanterController.Create(planterState, this, Building.Buffs, Building.DisplayName);
        planter.IsSelected.SChanged += Planter_IsSelected_SChanged;

        _alertProviders.Add(planter);
        _planters.Add(planter);
    }

	private void Planter_IsSelected_SChanged(IPlanterController planter)
	{
		// Keeps at most one planter selected: selecting one deselects the rest. Deselection events
		// return here immediately.
		if (!planter.IsSelected.Value) return;
		foreach (var p in _planters)
		{
			if (planter != p) p.Select(false);
		}
		if (planter.HasPlant.Value)
		{
			// Selecting a planter with a plant while no container is empty posts a no-free-space
			// message.
			if(_containers.Find(c => c.IsEmpty) == null)
			{
				Messaging.GlobalMessageBus.Post(this, new NoFreeSpaceInStockMessage());
			}
		}
	}

	// Containers
	private WeedContainerController AddWeedContainer(WeedContainerState wContainer)
	{
		// Every container gets the building type, the current delivery type and the three event
		// hooks before it is listed and tracked for alerts.
		var container = WeedContainerController.Create(wContainer);
		container.SetBuildingType(WeedContainerBuildingTypes.Growhouse);
		container.SetManualDeliveringType(_deliveryType);
		container.DeliveryRequested += TryDeliver;
		container.DeliveryToken.ValueChanged += OnContainerDeliveryTokenAssigned;
		container.Changed += OnContainerChanged;

		_containers.Add(container);
		_alertProviders.Add(container);
		return container;
	}

    /// <summary>
    /// Any container change refreshes delivery state and goods. It also posts whether the building
    /// is overfilled, meaning no container is left empty.
    /// </summary>
    private void OnContainerChanged(WeedContainerController c)
    {
        UpdateDeliveryState();
        UpdateGoods();

        if (_containers.Find(t => t.IsEmpty) == null)
        {
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(this, true));
        }
        else
        {
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(this, false));
        }
    }

    public IWeedContainerController CreateEmptyContainer()
    {
        return AddWeedContainer(WeedContainerState.CreateDefault());
    }

    /// <summary>
    /// Unlike AddPlanter, this adds the planter without the selection handler and without
    /// registering it as an alert provider.
    /// </summary>
    public IPlanterController CreatePlanter()
    {
        var planter = PlanterController.Create(PlanterState.CreateEmpty(), this, Building.Buffs, Building.DisplayName);
        _planters.Add(planter);
        return planter;
    }

    private void UpdateGoods()
    {
        GoodsHolder.UpdateGoodsInfo(_containers.AsInterfaceReadonly().Cast<IHarvestHolder>());
    }

    public BuildingBehaviourState GetState()
    {
        return new GrowBehaviourState
        {
            Planters = _planters.AsReadonly().Select(p => p.GetState()).ToList(),
            WeedContainers = _containers.AsReadonly().Select(c => c.GetState()).ToList()
        };
    }

    /// <summary>
    /// Refuses during an ongoing delivery or when the state isn't DeliveryAvailable; otherwise asks
    /// only the first deliverable container to request delivery, one container per call.
    /// </summary>
    public bool TryAutoDelivery()
    {
        if (_deliveryUpdateBlocker || _deliveryState.Value != HarvestDeliveryStates.DeliveryAvailable) return false;
        for (int i = 0; i < _containers.Count; i++)
        {
            var container = _containers[i];
			if(!container.CanDeliver) continue;
            container.RequestDelivery();
            return true;
        }

        return false;
    }

    public void TryDeliver(WeedContainerController container)
    {
        // Any state other than DeliveryAvailable stops the delivery here, after any alert or
        // linking window is shown.
        if (ShowDeliveryErrorAlert()) return;

        ExecuteDelivery(container);
    }

    private void ExecuteDelivery(WeedContainerController container)
    {
        // The blocker must be cleared on every exit, so both failure branches reset it before
        // throwing.
        _deliveryUpdateBlocker = true;
        var deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();

        var delivery = deliveryController.GrowhouseToWarehouse.Deliver(this, container, container.AsHarvest());
        if (delivery == null)
        {
            _deliveryUpdateBlocker = false;
            throw new InvalidOperationException("Failed to send delivery");
        }

        if (!delivery.Begin(deliveryController.CalculateDeliveryDuration(this)))
        {
            _deliveryUpdateBlocker = false;
            throw new InvalidOperationException("Failed to start delivery (from GH to WH)");
        }

        // One recompute after the delivery has begun replaces any that the blocker suppressed.
        _deliveryUpdateBlocker = false;
        UpdateDeliveryState();

        RaiseAlertChanged();
    }

    /// <summary>
    /// The token reaches the jar when its delivery begins or is restored from a save, so both get the jar's pause,
    /// resume and instant buttons.
    /// </summary>
    private void OnContainerDeliveryTokenAssigned(HarvestDeliveryToken token)
    {
        if (token == null) return;
        // The token's source must be a WeedContainerController; any other source makes this cast
        // throw.
        var container = (WeedContainerController)token.Source;
        token.Finished += OnDeliveringFinished;
        container.PausedDelivering += token.Pause;
        container.ResumedDelivering += token.Resume;
        container.DeliveredInstantly += token.DeliverInstantly;
    }

    /// <summary>
    /// Detaches exactly what OnContainerDeliveryTokenAssigned attached, so a finished token no
    /// longer reacts to the container's buttons, then refreshes the delivery state.
    /// </summary>
    private void OnDeliveringFinished(HarvestDeliveryToken token)
    {
        token.Finished -= OnDeliveringFinished;
        var container = (WeedContainerController)token.Source;
        container.PausedDelivering -= token.Pause;
        container.ResumedDelivering -= token.Resume;
        container.DeliveredInstantly -= token.DeliverInstantly;
        UpdateDeliveryState();
    }

    /// <summary>
    /// Returns true for every state except DeliveryAvailable. Only a full destination and a missing
    /// link show something; NothingToDeliver just blocks.
    /// </summary>
    private bool ShowDeliveryErrorAlert()
    {
        if (_deliveryState.Value == HarvestDeliveryStates.DeliveryAvailable) return false;
        Logger.Warning.Log(this, "ShowDeliveryErrorAlert Delivery State = " + _deliveryState.Value);

        switch (_deliveryState.Value)
        {
            case HarvestDeliveryStates.DestinationStorageIsNotReady:
                ShowTargetFullStorageAlert();
                break;
            case HarvestDeliveryStates.NoDeliveryLink:
                NotificationCenter.Instance.PostNotification("WarehouseLinkingWindowShouldBeOpenedNotification");
                break;
            default:
                break;
        }

        return true;
    }

    private void ShowTargetFullStorageAlert()
    {
        var title = "Warning";
        var deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();
        var message = !deliveryController.IsAlternativeLinked(this)
            ? "The storage in Warehouse is full!"
            : "The storage in Shop is full!";

        AlertWindowController angryAlert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
        BaseAlertController.AlertType type = BaseAlertController.AlertType.BtnOk;
        angryAlert.ShowAlert(title, message, null, null, type);

        // The building marked as overfilled matches the message chosen above: the linked
        // warehouse, or the city's default sellhouse when the alternative link is in use.
        IBuildingBehaviour building;
        if (!deliveryController.IsAlternativeLinked(this))
        {
            building = deliveryController.GrowhouseToWarehouse.GetLink(this);
        }
        else
        {
            building = Game.Controller.City.DefaultSellhouse;
        }
        Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(building, true));
    }

    /// <summary>
    /// Only the NoStock alert type is answered; every other type returns false.
    /// </summary>
    public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
    {
        if (type == GameConstants.BuildingAlerts.AlertType.NoStock && IsNoStock()) return true;
        return false;
    }

    public void RaiseAlertChanged()
    {
        if (AlertsChanged != null)
            AlertsChanged.Invoke();
    }

    private bool IsNoStock()
    {
        // True when no container is found that isn't full, that is, when every container is full.
        return null == _containers.Find(c => !c.IsFull);
    }

    public bool HasBoxForDelivery()
    {
        for (int i = 0; i < _containers.Count; i++)
        {
            var container = _containers[i];
            if (container.CanDeliver)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Cycles the goods panel to the next or previous container that holds a strain, deselecting
    /// all others in the pass. With 4 containers and index 1 selected, Next tries 2, 3, 0, 1 and
    /// Previous tries 0, 3, 2, 1. With nothing selected the index is -1, so Next tries 0 to 3 and
    /// Previous tries 3 down to 0.
    /// </summary>
    private PlantStrain GoodsHolder_OnGoodsInfoChangedEvent(BuildingGoodsHolder.GoodsDirection direction)
    {
        List<WeedContainerController> newList = new List<WeedContainerController>(_containers.Count);
        var currentIndex = _containers.IndexOf(_selectedContainer);
        switch (direction)
        {
            case BuildingGoodsHolder.GoodsDirection.Next:
                for (int i = currentIndex + 1; i < _containers.Count; i++)
                    newList.Add(_containers[i]);
                for (int i = 0; i <= currentIndex; i++)
                    newList.Add(_containers[i]);
                break;
            case BuildingGoodsHolder.GoodsDirection.Previous:
                for (int i = currentIndex - 1; i >= 0; i--)
                    newList.Add(_containers[i]);
                // Math.Max keeps the -1 index from running this loop one step past index 0.
                for (int i = _containers.Count - 1; i >= Math.Max(currentIndex, 0); i--)
                    newList.Add(_containers[i]);
                break;
        }

        bool assigned = false;
        for (int i = 0; i < newList.Count; i++)
        {
            if (!assigned && !string.IsNullOrEmpty(newList[i].PlantStrainName))
            {
                _selectedContainer = newList[i];
                _selectedContainer.Select(true);
                assigned = true;
                continue;
            }

            newList[i].Select(false);
        }
        // Returns the strain of whichever container is selected after the pass; if none in the
        // list had a strain, the earlier selection is kept.
        return _selectedContainer.PlantStrain.Value;
    }

    /// <summary>
    /// Only the selected container is highlighted while the panel is visible; hiding the panel
    /// deselects all containers.
    /// </summary>
    private void GoodsHolder_OnPanelVisibilityChangedEvent(bool isVisible)
    {
        foreach (var container in _containers)
        {
            if (isVisible && container == _selectedContainer)
            {
                container.Select(true);
            }
            else
            {
                container.Select(false);
            }
        }
    }

    public void OnNewPlantAdding(IPlanterController sender)
    {
    }

    /// <summary>
    /// Harvests into containers by reserving cells, which are filled later by OnPickupCompleted.
    /// The first pass uses a container already holding this strain with free cells. The second
    /// pass, while the plant can still be harvested, uses empty containers or other same-strain
    /// containers with room, skipping the first one used. Returns false when nothing was reserved,
    /// otherwise true once the plant has nothing left to harvest.
    /// </summary>
    public bool TryHarvest(IPlanterController sender)
    {
        var plant = sender.CurrentPlant;
        // One Harvest object collects every reservation, so the pickup carries the combined
        // amount.
        Harvest harvest = new Harvest(plant.Strain, 0);
        IWeedContainerController target = null;

        for (int i = 0; i < _containers.Count; i++)
        {
            WeedContainerController container = _containers[i];
            if (plant.CanHarvest && container.PlantStrain.Value != null && container.PlantStrain.Value.StrainName == plant.Strain.StrainName &&
                container.FreeCells > 0)
            {
                target = container;
                int amount = plant.Harvest(container.FreeCells);
                container.ReserveCells(harvest, amount);
                harvest.AddAmount(amount);
                break;
            }
        }

        for (int i = 0; i < _containers.Count && plant.CanHarvest; i++)
        {
            WeedContainerController container = _containers[i];
            if (!container.IsEmpty && (container.PlantStrain.Value == null ||
                container.PlantStrain.Value.StrainName != plant.Strain.StrainName || container.FreeCells <= 0)) continue;

            if (target != null && target == container) continue;
            target = target ?? container;
            int amount = plant.Harvest(container.FreeCells);

            container.ReserveCells(harvest, amount);
            harvest.AddAmount(amount);
        }

        // Goods are added to the holder even when the harvest amount is zero.
        GoodsHolder.AddGoods(harvest);
        if (harvest.Amount == 0)
        {
            return false;
        }

        DropHarvestPickup(sender, target, harvest);
        return !plant.CanHarvest;
    }

    /// <summary>
    /// The harvest is shown travelling from the planter to PickUpTarget; OnPickupCompleted runs
    /// when the pickup message reports completion.
    /// </summary>
    private void DropHarvestPickup(IPlanterController plant, IWeedContainerController container, Harvest harvest)
    {
        var args = new PickupHarvest(harvest, OnPickupCompleted);
        args.Source = plant;
        args.Target = PickUpTarget;
        Messaging.GlobalMessageBus.Post(plant, args);
    }

    /// <summary>
    /// Commits the reserved cells for the harvest's strain. Containers that the reservation fills
    /// completely come first, then any other container with reservations, and each container's
    /// reserved count is taken off the remaining amount.
    /// </summary>
    private void OnPickupCompleted(PickupHarvest pickup)
    {
        var harvest = pickup.Harvest;
        int amour = harvest.Amount;

        for (int i = 0; i < _containers.Count && amour > 0; i++)
        {
            if (_containers[i].PlantStrain.Value != null && _containers[i].PlantStrain.Value.StrainName == harvest.PlantStrain.StrainName &&
                _containers[i].ReservedCells > 0 && _containers[i].FreeCells == 0)
            {
                amour -= _containers[i].ReservedCells;
                _containers[i].AddHarvest(harvest);
            }
        }

        for (int i = 0; i < _containers.Count && amour > 0; i++)
        {
            if (_containers[i].PlantStrain.Value != null && _containers[i].PlantStrain.Value.StrainName == harvest.PlantStrain.StrainName &&
                _containers[i].ReservedCells > 0)
            {
                amour -= _containers[i].ReservedCells;
                _containers[i].AddHarvest(harvest);
            }
        }

        // The message reports the full harvest amount, not what is left in the local counter.
        Messaging.GlobalMessageBus.Post(this, new GrowStrainMessage(harvest.PlantStrain.StrainName,
            harvest.Amount));
    }

    // Staff
    private void BuildingStaff_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (var oldItem in e.OldItems)
            {
                var employee = oldItem as IEmployee;
                if (employee != null)
                {
                    employee.Human.Post.Changed -= ReorderStaff;
                }
            }
        }

        if (e.NewItems != null)
        {
            foreach (var newItem in e.NewItems)
            {
                var employee = newItem as IEmployee;
                if (employee != null)
                {
                    employee.Human.Post.Changed += ReorderStaff;
                }
            }
        }

        ReorderStaff();
        HasBoxForDelivery();
    }

    /// <summary>
    /// Chooses as delivery performer the staff member with post Staff and the highest Intelligence;
    /// on a tie the earlier one in the list stays, since only a strictly higher value replaces it.
    /// With no such member the performer stays null.
    /// </summary>
    private void ReorderStaff()
    {
        var staffCount = 0;

        var staffs = Building.Staff.ToList();
        DeliveryPerformer = null;

        foreach (var c in staffs)
        {
            if (c != null && c.Human.Post.Value == HumanCharacteristic.Post.Staff)
            {
                staffCount++;
            }
        }

        // The counting pass only decides whether any Staff-post member exists; the count itself is
        // not used further.
        var hasPerformer = staffCount != 0;
        if (hasPerformer)
        {
            for (int i = 0; i < staffs.Count; i++)
            {
                if (DeliveryPerformer == null && staffs[i] != null &&
                    staffs[i].Human.Post.Value == HumanCharacteristic.Post.Staff)
                {
                    DeliveryPerformer = staffs[i];
                }
                else if (staffs[i] != null && staffs[i].Human.Post.Value == HumanCharacteristic.Post.Staff &&
                         DeliveryPerformer.Human.Intelligence.Value < staffs[i].Human.Intelligence.Value)
                {
                    DeliveryPerformer = staffs[i];
                }
            }
        }

        // A change of performer switches containers between automatic and disabled delivery types.
        UpdateDeliveryState();
    }

    #region Building Look

    /// <summary>
    /// Music changes only when the view switches to the inside look; other looks are ignored.
    /// </summary>
    private void BuildingLookChanged(GameConstants.BuildingConstants.BuildingLook buildingLook)
    {
        var isInside = buildingLook == GameConstants.BuildingConstants.BuildingLook.Inside;
        if (!isInside) return;
        PlayInsideMusic();
    }

    /// <summary>
    /// Both channels fade out over 0.5 before the first configured inside music and noise keys, if
    /// any, start looping with the same fade.
    /// </summary>
    private void PlayInsideMusic()
    {
        IAudioManager manager = MonoSingleton<ViewController>.Instance.AudioManager;
        manager.MusicChannel.Stop(0.5f);
        manager.NoiseChannel.Stop(0.5f);
        if (Building.Type.audioSettings != null)
        {
            var musicKeys = Building.Type.audioSettings.InsideMusicKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(musicKeys))
            {
                manager.MusicChannel.Play(musicKeys, true, 0.5f);
            }
            var noiseKeys = Building.Type.audioSettings.InsideNoiseKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(noiseKeys))
            {
                manager.NoiseChannel.Play(noiseKeys, true, 0.5f);
            }
        }
    }

    #endregion

    /// <summary>
    /// The notification is global, so the sender is cast to a container and matched by reference
    /// against this building's containers. A matching container that holds a strain becomes
    /// selected and its product panel opens.
    /// </summary>
    private void HandleBoxTappedEvent(Notification notification)
    {
        IWeedContainerController @object = (IWeedContainerController)notification.Sender;

        if (@object.PlantStrain.Value == null) return;

        for (int i = 0; i < _containers.Count; i++)
        {
            if (!ReferenceEquals(@object, _containers[i])) continue;
            _selectedContainer = _containers[i];
            _selectedContainer.Select(true);
            GoodsHolder.ShowProductSalesPanel(_containers[i].PlantStrain.Value);
            break;
        }

        if (_containers.Find(c => c.IsEmpty) == null)
        {
            Messaging.GlobalMessageBus.Post(this, new NoFreeSpaceInStockMessage());
        }
    }

    #region Building info
    
    /// <summary>
    /// Looked up from static data on every access, so it always reflects the building's current
    /// level; the `as` cast gives null if the level info is of another kind.
    /// </summary>
    private BuildingBehaviourType.GrowHouseLevelInfo CurrentLevelInfo
    {
        get
        {
            var type = Game.Controller.StaticData.City.GetBuildingBehaviour(Building.Type);
            return type.GetLevelInfo(Building.Level.Value) as BuildingBehaviourType.GrowHouseLevelInfo;
        }
    }
    
    #endregion

    public override string ToString()
    {
        var id = Building == null ? "<none>" : Building.Id;
        return "GrowhouseBC|" + id;
    }

}
