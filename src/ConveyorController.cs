/*
 * Keeps a queue of conveyor containers and sends one container at a time to the sellhouse linked
 * through the city delivery controller. Each queue change calls QueueSlots_CollectionChanged,
 * which makes the container returned by the queue's Pick the delivery candidate and recomputes the
 * delivery state. Events from the candidate (Reserved, Locked, DeliveryRequested,
 * ResumedDelivering) drive TryDeliveryToSellHouse and ContainerToDelivery_DeliveryRequested. That
 * handler gets a HarvestDeliveryToken, begins it and stores the container in _deliveringContainer.
 * When the token's Finished event fires, the container is cleared and the next candidate is
 * picked. GetState saves the queue, pause flag and delivering container, and Create/Init restore
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using QueueSlot = LiveQueueController<ConveyorContainer>.QueueToken;
using System.Collections.ObjectModel.Extensions;
using DeliverySystem;
using static ConveyorEvent;
using DependecyInjection;
using System.Collections.Generic.Extensions;

public class ConveyorController : IAlertEventsProvider, IDeInitializable, IPositionable, IContainerHolder, DeliverySystem.IHarvestDeliveryStateOwner, IWarehouseConveyor, IWorkingPlace, IController<ConveyorState, WarehouseBehaviourController> , IStateOwner<ConveyorState>
{
	//--------------------------------------------------
	public event Action<ConveyorController, ConveyorEvent> ConveyorEvents;
	public event Action Changed;
	public event Action AlertsChanged;
	
	//--------------------------------------------------
	IWarehouseBehaviour IWarehouseConveyor.Warehouse { get { return Warehouse; } }
	int IWarehouseConveyor.Id { get { return _warehouseId; } }

	/// <summary>
	/// Null until AttachStaff runs, and again after DetachStaff is called for the attached
	/// employee.
	/// </summary>
	IEmployee IWarehouseConveyor.DeliveryPerformer { get { return _assignedStaff.Value; } }

	public IReadOnlyProperty<IEmployee> AssignedStaff { get { return _assignedStaff; } }

	public string PostDescription { get; private set; }
	public WarehouseBehaviourController Warehouse { get; private set; }

	public Vector3Property Position { get { return _position; } }
	public ConveyorSortingType SortingType { get { return _sortingType; } }
	public IReadOnlyProperty<HarvestDeliveryStates> DeliveryState { get { return _deliveryState; } }
	/// <summary>
	/// Counts queued containers only; a delivery started while not paused removes its container
	/// from the queue.
	/// </summary>
	public int LoadCount { get { return _queue.Count; } }
	public bool IsFull { get { return _queue.IsFull; } }
	public IObservableReadonlyCollection<QueueSlot> QueueSlots { get { return _queue.Slots; } }
	public IReadOnlyProperty<bool> CanReceiveHarvest { get { return _canReceiveHarvest; } }
	public IReadOnlyProperty<ConveyorContainer> DeliveringContainer { get{ return _deliveringContainer; } }

	//--------------------------------------------------
	public static ConveyorController Create(ConveyorState state, WarehouseBehaviourController owner, string postDescription, int id)
	{
		var block = new ConveyorController();
		block.PostDescription = postDescription;
		block.Init(state, owner);
		block._warehouseId = id;
		return block;
	}

	/// <summary>
	/// The queue's Changed handler is attached before the saved containers are re-added, so any
	/// Changed raised by those adds reaches QueueSlots_CollectionChanged.
	/// </summary>
	public void Init(ConveyorState state, WarehouseBehaviourController warehouse)
	{
		Warehouse = warehouse;
		_queue.Init(state.Capacity);
		_queue.Changed += QueueSlots_CollectionChanged;
		_sortingType = ConveyorSortingType.NoSorting;
		_isPauseConveyorDelivery.Set(state.PauseDelivering);
		// A saved delivering container is restored only if its weed container is still full;
		// otherwise it is dropped and is not put back in the queue.
		if (state.DeliveringContainer != null) {
			var container = ConveyorContainer.Create(state.DeliveringContainer);
			if(container.WeedContainer.IsFull) {
				_deliveringContainer.Set(container);
				_deliveringContainer.Value.EnableDelivery(WeedContainerDeliveryTypes.ConveyorToSellhouse);
				// The token is watched rather than read here; OnContainerDeliveryTokenAssigned
				// ignores null and wires the token once one is assigned.
				_deliveringContainer.Value.WeedContainer.DeliveryToken.ValueChanged += OnContainerDeliveryTokenAssigned;
			}
		}

		foreach (var containerState in state.Containers) {
            AddToQueue(ConveyorContainer.Create(containerState));
        }
		
		UpdateCanDeliver();
		SubscribeForLinkage ();
	}
	
	public void DeInit() {}
	
	/// <summary>
	/// Without a resolved city delivery controller this conveyor receives no link-change events.
	/// </summary>
	void SubscribeForLinkage() {
		var deliveryController = DependencyResolver<ICityDeliveryController>.Resolve ();
		if (deliveryController != null) {
			deliveryController.ConveyorToSellhouse.LinkChanged += OnLinkChangedHandler;
		}
	}
	
	/// <summary>
	/// Link changes are ignored while there is no candidate, and also when they are for another
	/// conveyor.
	/// </summary>
	void OnLinkChangedHandler(IWarehouseConveyor conveyor) {
		if(_deliverCandidate == null){
			return;
		}
		
		if(conveyor.Equals(this)){
			UpdateDeliveryState();
			CheckLink();
		}
	}
	
	/// <summary>
	/// Acts only when nothing is delivering. With no linked sellhouse the candidate's manual
	/// delivery type becomes Disable; with a link, CheckForFullStorage may mark it
	/// DestinationStorageIsNotReady.
	/// </summary>
	public void CheckLink() {
		if(_deliveringContainer.Value == null) {
			var deliveryController = DependencyResolver<ICityDeliveryController>.Resolve ();
			if(deliveryController != null) {
				var sellhouse = deliveryController.ConveyorToSellhouse.GetLink (this);
				if (sellhouse == null) {
					if(_deliverCandidate != null) {
						_deliverCandidate.WeedContainer.SetManualDeliveringType(WeedContainerDeliveryTypes.Disable);
					}
				}
				else {
					CheckForFullStorage();
				}
			}
		}
	}

	/// <summary>
	/// Unsubscribing before subscribing keeps a re-assigned token from getting duplicate handlers.
	/// Init sets _deliveringContainer before attaching this handler.
	/// </summary>
	void OnContainerDeliveryTokenAssigned(HarvestDeliveryToken deliveryToken)
	{
		if (deliveryToken == null)
		{
			return;
		}

		UnsubscribeFromToken(deliveryToken);
		SubscribeToToken(deliveryToken);

		UnsubscribeContainerFromToken(_deliveringContainer.Value.WeedContainer, deliveryToken);
		SubscribeContainerToToken(_deliveringContainer.Value.WeedContainer, deliveryToken);

	}

	void UnsubscribeFromToken(HarvestDeliveryToken deliveryToken)
	{
		deliveryToken.IsPaused.ValueChanged -= Delivery_Token_PauseChanged;
		deliveryToken.Finished -= DeliveryToken_Finished;
	}
	
	void UnsubscribeContainerFromToken(WeedContainerController Container, HarvestDeliveryToken deliveryToken)
	{
		Container.DeliveredInstantly -= deliveryToken.DeliverInstantly;
		Container.ResumedDelivering -= deliveryToken.Resume;
		Container.PausedDelivering -= deliveryToken.Pause;
	}

	void SubscribeToToken(HarvestDeliveryToken deliveryToken)
	{
		deliveryToken.IsPaused.ValueChanged += Delivery_Token_PauseChanged;
		deliveryToken.Finished += DeliveryToken_Finished;
	}
	
	/// <summary>
	/// Forwards the container's instant-delivery, pause and resume requests to the token.
	/// </summary>
	void SubscribeContainerToToken(WeedContainerController Container, HarvestDeliveryToken deliveryToken)
	{
		Container.DeliveredInstantly += deliveryToken.DeliverInstantly;
		Container.ResumedDelivering += deliveryToken.Resume;
		Container.PausedDelivering += deliveryToken.Pause;
	}
	
	/// <summary>
	/// Only raises SortTypeChanged; _sortingType itself is not changed here.
	/// </summary>
	public void StartSorting()
	{
		if (ConveyorEvents != null)
			ConveyorEvents(this, new ConveyorEvent { Type = ConveyorEventType.SortTypeChanged });
	}
	
	/// <summary>
	/// Releases IsHold on every occupied slot so items can move under the new sorting type; null
	/// slots and empty items are skipped.
	/// </summary>
	public void SetSortingType(ConveyorSortingType type)
	{
		_sortingType = type;

		for (int i = 0; i < QueueSlots.Count; i++)
		{
			if (QueueSlots[i] != null && QueueSlots[i].Item != null)
				QueueSlots[i].Item.IsHold = false;
		}
	}
	
	public ConveyorPresenter GetPresenter()
	{
		return ConveyorPresenter.Find(this);
	}

	public override string ToString()
	{
		string warehouseId = Warehouse == null ? "<none>" : Warehouse.Building.Id + "|#" + _warehouseId;
		return "ConveyorC|" + warehouseId;
	}
	
	/// <summary>
	/// Requests delivery only when a candidate exists, nothing is delivering, the candidate is not
	/// locked and the state is DeliveryAvailable. When the state is paused and nothing is
	/// delivering, the candidate is marked DeliveryIsPause instead.
	/// </summary>
	void TryDeliveryToSellHouse()
	{
		CheckForFullStorage();
		if( _deliverCandidate != null && _deliveringContainer.Value == null && !_deliverCandidate.Locked && _deliveryState.Value == HarvestDeliveryStates.DeliveryAvailable) {
			_deliverCandidate.WeedContainer.RequestDelivery();
		}
		if(DeliveryState.Value == HarvestDeliveryStates.DeliveryIsPause && DeliveringContainer.Value == null) {
			_deliverCandidate.EnableDelivery(WeedContainerDeliveryTypes.DeliveryIsPause);
		}
	}

	/// <summary>
	/// Runs on the candidate's ResumedDelivering. It clears the pause flag and recomputes the state
	/// before retrying, so TryDeliveryToSellHouse sees DeliveryAvailable rather than
	/// DeliveryIsPause.
	/// </summary>
	void ResumeConveyorDelivering()
	{
		_isPauseConveyorDelivery.Set(false);
		UpdateCanDeliver();
		if(_deliverCandidate != null) {
			_deliverCandidate.EnableDelivery(WeedContainerDeliveryTypes.Disable);
			TryDeliveryToSellHouse();
		}
	}
	
	/// <summary>
	/// While a container is delivering, the candidate is set to Disable. Otherwise, if the linked
	/// sellhouse cannot receive harvest, the candidate is marked DestinationStorageIsNotReady.
	/// </summary>
	void CheckForFullStorage()
	{
        var cityDelSys = DependencyResolver<ICityDeliveryController>.Resolve();
        if (cityDelSys != null && _deliverCandidate != null)
		{
			if (_deliveringContainer.Value != null)
			{
				_deliverCandidate.EnableDelivery(WeedContainerDeliveryTypes.Disable);
				return;
			}

            var sellHouse = cityDelSys.ConveyorToSellhouse.GetLink(this);
            if (sellHouse != null)
			{
                if (!sellHouse.CanReceiveHarvest.Value)
					_deliverCandidate.EnableDelivery(WeedContainerDeliveryTypes.DestinationStorageIsNotReady);
			}
		}
	}
	
	/// <summary>
	/// All four handlers are removed from the old candidate before the new one is hooked, so a
	/// container that stops being the candidate no longer drives this conveyor. Passing null only
	/// unhooks.
	/// </summary>
	void SetDeliverCandidate(ConveyorContainer container)
	{
		if (_deliverCandidate != null)
		{
			_deliverCandidate.WeedContainer.Reserved.Changed -= UpdateDeliveryState;
			_deliverCandidate.DeliveryRequested -= ContainerToDelivery_DeliveryRequested;
			_deliverCandidate.Locked.Changed -= TryDeliveryToSellHouse;
			_deliverCandidate.WeedContainer.ResumedDelivering -= ResumeConveyorDelivering;
		}
		
		_deliverCandidate = container;

        if (_deliverCandidate != null)
        {
            _deliverCandidate.WeedContainer.Reserved.Changed += UpdateDeliveryState;
            _deliverCandidate.Locked.Changed += TryDeliveryToSellHouse;
            _deliverCandidate.DeliveryRequested += ContainerToDelivery_DeliveryRequested;
			_deliverCandidate.WeedContainer.ResumedDelivering += ResumeConveyorDelivering;	

			CheckLink();
		}
	}

	/// <summary>
	/// The state and receive flag are refreshed first so that TryDeliveryToSellHouse checks current
	/// values; Changed is raised last.
	/// </summary>
	public void UpdateDeliveryState()
	{
		UpdateCanDeliver();
        UpdateCanReceive();

        if (_deliverCandidate != null)
		{
			TryDeliveryToSellHouse();
		}
		
		if (Changed != null)
			Changed();
	}
	
	/// <summary>
	/// Logs only when Set returns true.
	/// </summary>
	void UpdateCanDeliver()
	{
		if (_deliveryState.Set(GetDeliveryState())) {
			Logger.Info.Log(this, "Delivery State changed, value = " + _deliveryState.Value);
		}
    }

	/// <summary>
	/// Set is evaluated first, so the flag is always updated; only the log is skipped when there is
	/// no delivery link.
	/// </summary>
	void UpdateCanReceive()
	{
        if (_canReceiveHarvest.Set(!IsFull) && _deliveryState.Value != HarvestDeliveryStates.NoDeliveryLink) {
			Logger.Info.Log(this, "CanReceiveHarvest = "+_canReceiveHarvest.Value);
		}
	}

	/// <summary>
	/// If paused, the candidate is marked DeliveryIsPause but the request continues. Any state
	/// other than DeliveryAvailable shows an alert and stops. Because GetDeliveryState returns
	/// NoDeliveryLink when no controller resolves, reaching the Deliver call implies cityDelSys was
	/// resolved when the state was last computed. A null token throws.
	/// </summary>
	void ContainerToDelivery_DeliveryRequested(ConveyorContainer container)
	{
		if (_isPauseConveyorDelivery.Value)
		{
			_deliverCandidate.EnableDelivery(WeedContainerDeliveryTypes.DeliveryIsPause);
		}
		
		if (ShowDeliveryErrorAlert())
			return;
		
		var cityDelSys = DependencyResolver<ICityDeliveryController>.Resolve();
		HarvestDeliveryToken token = cityDelSys.ConveyorToSellhouse.Deliver(this, container.WeedContainer, container.AsHarvest());
		if (token == null)
			throw new InvalidOperationException("Failed to send delivery");
		UnsubscribeFromToken(token);
		SubscribeToToken(token);
		// The candidate is cleared before Begin so its handlers are detached; if Begin fails, the
		// container is restored as candidate and the token's handlers are removed.
		SetDeliverCandidate(null);
		
		TimeSpan duration = cityDelSys.CalculateDeliveryDuration(this);
		if (!token.Begin(duration))
		{
			UnsubscribeFromToken(token);
			SetDeliverCandidate(container);
			return;
		}
		
		if (_isPauseConveyorDelivery.Value)
		{
			token.Pause();
		}

		_deliveringContainer.Set(container);
		_deliveringContainer.Value.EnableDelivery(WeedContainerDeliveryTypes.ConveyorToSellhouse);

        // When paused, the container stays in the queue while also being the delivering container.
        if (!_isPauseConveyorDelivery.Value)
            RemoveFromQueue (container);

        UnsubscribeContainerFromToken(_deliveringContainer.Value.WeedContainer, token);
        SubscribeContainerToToken(_deliveringContainer.Value.WeedContainer, token);

		UpdateCanReceive();
        UpdateCanDeliver();
        UpdateAlerts();

        if (Changed!=null)
			Changed();
	}

	/// <summary>
	/// Keeps the conveyor's pause flag equal to the token's IsPaused.
	/// </summary>
	void Delivery_Token_PauseChanged(bool isPaused)
	{
		_isPauseConveyorDelivery.Set(isPaused);
	}

	/// <summary>
	/// The finished container is deselected and cleared before the next candidate is picked, so
	/// GetDeliveryState no longer reports DeliveryInProgress.
	/// </summary>
	void DeliveryToken_Finished(HarvestDeliveryToken deliveryToken)
	{
		_deliveringContainer.Value.WeedContainer.Select(false);
		_deliveringContainer.Set(null);

		SetDeliverCandidate(Pick());
		UpdateDeliveryState();
        UpdateAlerts();
	}
	
	/// <summary>
	/// The order of checks sets priority. Example: linked, candidate null, container delivering →
	/// skips NothingToDeliver; if the link cannot deliver it returns DestinationStorageIsNotReady,
	/// otherwise DeliveryInProgress. Pause is reported only when nothing is delivering.
	/// </summary>
	HarvestDeliveryStates GetDeliveryState()
	{
		var cityDelSys = DependencyResolver<ICityDeliveryController>.Resolve();
		if (cityDelSys == null || !cityDelSys.ConveyorToSellhouse.IsLinked(this))
			return HarvestDeliveryStates.NoDeliveryLink;

		if (_deliverCandidate == null || !_deliverCandidate.WeedContainer.CanDeliver)
        {
			if (_deliveringContainer.Value == null)
				return HarvestDeliveryStates.NothingToDeliver;
		}
        if (!cityDelSys.ConveyorToSellhouse.CanDeliver(this))
        {
            return HarvestDeliveryStates.DestinationStorageIsNotReady;
        }
        if (_deliveringContainer.Value != null)
		{
            return HarvestDeliveryStates.DeliveryInProgress;
        }
		if (_isPauseConveyorDelivery.Value) {
			return HarvestDeliveryStates.DeliveryIsPause;
		}
		
		return HarvestDeliveryStates.DeliveryAvailable;
	}

	/// <summary>
	/// Returns true for every state except DeliveryAvailable; NothingToDeliver, DeliveryInProgress
	/// and DeliveryIsPause are only logged, without an alert.
	/// </summary>
	bool ShowDeliveryErrorAlert()
	{
		if (_deliveryState.Value == HarvestDeliveryStates.DeliveryAvailable)
		{
			return false;
		}

        Logger.Warning.Log(this, "ShowDeliveryErrorAlert DeliveryState = " + _deliveryState.Value);
		
		switch (_deliveryState.Value)
		{
			case HarvestDeliveryStates.DestinationStorageIsNotReady:
				ShowSellhouseFullStorageAlert();
			break;
			
			case HarvestDeliveryStates.NoDeliveryLink:
                var notification = new NotificationScripts.Notification(this);
                NotificationScripts.NotificationCenter.Instance.PostNotification("SellhousesLinkingWindowShouldBeOpenedNotification", notification);
                break;
		}
		
		return true;
	}
	
	void ShowSellhouseFullStorageAlert()
	{
		var message = "Warning";
		var description = "The storage in Shop is full!";
		var alertWindowController = new AlertWindowController( WindowsPool.Instance );
        alertWindowController.ShowAlert(message, description, null, null, BaseAlertController.AlertType.BtnOk, -1);
	}

	/// <summary>
	/// The result of TryMoveItem is not reported to the caller.
	/// </summary>
	public void MoveContainer(int @from, int to)
	{
		_queue.TryMoveItem(@from, to);
	}

	QueueSlot AddToQueue(ConveyorContainer container) {
        return InsertIntoQueue(container, -1);
    }

	/// <summary>
	/// The slot is reserved and then applied; RemovingRequested is hooked only when a slot was
	/// obtained. The state update and SortTypeChanged run even when insertion failed.
	/// </summary>
	QueueSlot InsertIntoQueue(ConveyorContainer container, int index)
	{
        var slot = _queue.TryReserveSlot(container, index);
        if (slot != null)
        {
            _queue.TryApplyReserved(container);
            container.RemovingRequested += Container_RemovingRequested;
            
        }

        UpdateDeliveryState();
		StartSorting();

		return slot;
	}
	
	ConveyorContainer RemoveFromQueue(ConveyorContainer container) {
		return RemoveFromQueue(container, false);
	}

    /// <summary>
    /// Returns null on an empty queue instead of calling the queue's Pick.
    /// </summary>
    ConveyorContainer Pick()
	{
        if (_queue == null || _queue.Count == 0)
            return null;
        return _queue.Pick ();
	}

	/// <summary>
	/// The old candidate is reset to Disable before a new one is picked, so it is not left in a
	/// delivery type after losing the role.
	/// </summary>
	void QueueSlots_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		ChangeDeliveringTypeForCandidate();
        SetDeliverCandidate(Pick());
		UpdateDeliveryState();
        
    }
	
	void Container_RemovingRequested(ConveyorContainer sender) {
		RemoveFromQueue(sender);
	}

	
	void ChangeDeliveringTypeForCandidate(){
		if(_deliverCandidate != null && _deliverCandidate.WeedContainer != null){
			_deliverCandidate.WeedContainer.SetManualDeliveringType(WeedContainerDeliveryTypes.Disable);
		}
	}

	/// <summary>
	/// RemovingRequested is unhooked even when the container is not queued; silent suppresses
	/// Changed. Returns the removed item, or null if no slot held it.
	/// </summary>
	ConveyorContainer RemoveFromQueue(ConveyorContainer container, bool silent)
    {
        container.RemovingRequested -= Container_RemovingRequested;
        var slot = _queue.TryRemoveFromQueue(container);
		if (!silent && Changed != null )
			Changed();
        return slot == null ? null : slot.Item;
	}

	public ConveyorState GetState()
	{
		return new ConveyorState
		{
			PauseDelivering = _isPauseConveyorDelivery,
			Containers = _queue.EnumerateValues().Select(c => c.GetState()).ToList(),
			Capacity = _queue.Size,
			DeliveringContainer = _deliveringContainer.Value != null ? _deliveringContainer.Value.GetState() : null
		};
	}

	/// <summary>
	/// Detaching the previous employee first also resets sorting to NoSorting.
	/// </summary>
	public void AttachStaff(IEmployee e)
	{
        if (_assignedStaff.Value != null)
            DetachStaff(_assignedStaff.Value);
        _assignedStaff.Set(e, true);
    }

	/// <summary>
	/// Sorting is reset even when e is not the attached employee.
	/// </summary>
	public void DetachStaff(IEmployee e)
	{
        if (_assignedStaff.Value == e)
            _assignedStaff.Set(null, true);
        _sortingType = ConveyorSortingType.NoSorting;

	}

	public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
	{
        return _alerts.Contains(type);
	}
	
	/// <summary>
	/// Only clears the alert set and raises AlertsChanged.
	/// </summary>
	private void UpdateAlerts()
    {
        _alerts.Clear();

        if (AlertsChanged != null)
            AlertsChanged();
    }

	public bool HasAvailableSpace { get { return !IsFull; } }

	/// <summary>
	/// Builds a new list on each call.
	/// </summary>
	public List<ConveyorContainer> ConveyorContainers { get { return _queue.EnumerateValues ().ToList (); } }

	public ContainersTransferSystem ContainersTransferSystem
	{
		get { return Warehouse.ContainersTransferSystem; }
	}

	/// <summary>
	/// Returns -1 when no slot could be reserved.
	/// </summary>
	public int Add(ConveyorContainer container)
	{
		var slot = AddToQueue(container);
		return slot == null ? -1 : slot.Position;
	}

	public void Insert (int position, ConveyorContainer container)
	{
		InsertIntoQueue(container, position);
	}

	public void Remove(ConveyorContainer container)
	{
		RemoveFromQueue(container);
	}

	/// <summary>
	/// The silent removal leaves the Changed event to the insert, which raises it through
	/// UpdateDeliveryState. Unknown containers are ignored.
	/// </summary>
	public void Replace(ConveyorContainer oldContainer, ConveyorContainer newContainer)
	{
		var position = GetPosition(oldContainer);
		if (position < 0)
			return;
		
		RemoveFromQueue(oldContainer, true);
		Insert(position, newContainer);
	}

	/// <summary>
	/// Does nothing if the container is absent or already at position.
	/// </summary>
	public void Move(ConveyorContainer container, int position)
	{
		var old = GetPosition(container);
		if (old < 0 || old == position)
			return;
		
		MoveContainer(old, position);
	}

	public ConveyorContainer GetContainer(int position)
	{
		return _queue.Slots[position].Item;
	}

	/// <summary>
	/// Linear scan over slots that skips null and empty ones; returns -1 when the container is not
	/// found.
	/// </summary>
	public int GetPosition (ConveyorContainer container)
	{
		foreach (var s in QueueSlots) {
			if (s != null && !s.IsEmpty && s.Item == container) {
				return s.Position;
			}
		}
		return -1;
	}

	//--------------------------------------------------
	ConveyorContainer _deliverCandidate;
	Property<IEmployee> _assignedStaff = new Property<IEmployee>();
	
	readonly Vector3Property _position = new Vector3Property();
	readonly BoolProperty _canReceiveHarvest = new BoolProperty();
	readonly Property<DeliverySystem.HarvestDeliveryStates> _deliveryState = new Property<DeliverySystem.HarvestDeliveryStates>();
	readonly ConveyorQueue _queue = new ConveyorQueue();

	ConveyorSortingType _sortingType = ConveyorSortingType.NoSorting;
	
	/// <summary>
	/// The container whose token is running; null when idle.
	/// </summary>
	Property<ConveyorContainer> _deliveringContainer = new Property<ConveyorContainer>(null);

    int _warehouseId;
	
	/// <summary>
	/// Set from saved state and from the token's IsPaused, and cleared by ResumeConveyorDelivering.
	/// </summary>
	BoolProperty _isPauseConveyorDelivery = new BoolProperty();

	readonly HashSet<GameConstants.BuildingAlerts.AlertType> _alerts = new HashSet<GameConstants.BuildingAlerts.AlertType>();
}
