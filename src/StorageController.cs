/*
 * Manages a warehouse board of fixed capacity: a list of slots where null marks an empty slot,
 * plus ContainersQueue, the indexes of occupied slots. Containers enter the first empty slot and
 * are wired for change, delivery and removal requests. Removing one compacts the rest upward,
 * while a delivery request either sends the container to the chosen conveyor or moves it to the
 * front. Harvest deliveries reserve a container per token in DeliveryBegan and release it in
 * DeliveryFinished. Members that use the warehouse controller need the two-argument Init, the only
 * place that sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Messaging;
using DeliverySystem;
using UnityEngine;

public class StorageController : IAlertEventsProvider, IDeInitializable, IPausable, IPositionable, IContainerHolder, IHarvestDeliveryDestination, IController<StorageState>, IStateOwner<StorageState>
{
    /// <summary>
    /// Indexes of occupied slots; rebuilt in ascending order after every shift.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<int> ContainersQueue = new System.Collections.ObjectModel.ObservableCollection<int>();

    public event Action<ConveyorContainer> DeliveryReceived;

    public event Action<WeedContainerController> ContainerChanged;

    public event Action<ConveyorContainer> ContainerDeliveryRequested;

    public event Action QueueChanged;

    public event Action AlertsChanged;

    private readonly Vector3Property _position = new Vector3Property();
    private readonly System.Collections.ObjectModel.ObservableCollection<IAlertEventsProvider> _alertProviders = new System.Collections.ObjectModel.ObservableCollection<IAlertEventsProvider>();

    private readonly BoolProperty _canReceiveHarvest = new BoolProperty();

    /// <summary>
    /// One entry per slot, Capacity entries long; null means the slot is empty.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<ConveyorContainer> _containers;

    /// <summary>
    /// Container chosen for each in-flight harvest delivery, keyed by its token.
    /// </summary>
    private readonly Dictionary<HarvestDeliveryToken, ConveyorContainer> _reservedContainers = new Dictionary<HarvestDeliveryToken, ConveyorContainer>();

    private WarehouseBehaviourController _warehouseBehaviourController;

    public System.Collections.ObjectModel.Extensions.IObservableReadonlyCollection<ConveyorContainer> Containers
    {
        get { return _containers; }
    }
    
    /// <summary>
    /// True while any slot is empty.
    /// </summary>
    public bool HasSpace
    {
        get { return _containers.Contains(null); }
    }

    public bool IsFull 
    { 
        get { return !HasSpace; } 
    }


    public int Capacity
    {
        get { return _containers.Count; }
    }

    public Vector3Property Position
    {
        get { return _position; }
    }

    /// <summary>
    /// Scans from slot 0 and returns the first occupied slot whose jar can be delivered, or null.
    /// </summary>
    public ConveyorContainer GetWeedContainer()
    {
        for (int i = 0; i < _containers.Count; i++)
        {
            var container = _containers[i];
            if (container != null && container.WeedContainer != null && container.WeedContainer.CanDeliver)
            {
                return container;
            }
        }

        return null;
    }

    /// <summary>
    /// A container not yet delivering is deselected, then either handed to the delivery manager's
    /// conveyor or, when none is chosen (negative index) or that conveyor is full, moved to slot 0.
    /// ContainerDeliveryRequested is raised in every case, including for a container already
    /// delivering.
    /// </summary>
    public void RequestDelivery(ConveyorContainer container)
    {
        if (!container.WeedContainer.IsDelivering)
        {
            container.WeedContainer.Select(false);

            var warehouseDeliveryManager = _warehouseBehaviourController.WarehouseDeliveryManager;
            var deliveryManagerState = warehouseDeliveryManager.GetState();
            if (deliveryManagerState.conveyor < 0 || _warehouseBehaviourController.Conveyors[deliveryManagerState.conveyor].IsFull)
            {
                ShiftContainersDown(_containers.IndexOf(container));
                RaiseQueueChanged();
                RaiseAlertChanged();
            }
            else
            {
                // move container via conveyor
                var conveyor = _warehouseBehaviourController.Conveyors[deliveryManagerState.conveyor];
                _warehouseBehaviourController.ContainersTransferSystem.TryMoveContainer(this, conveyor, container);
            }
        }

        // proxy event up to current subscribers
        if (ContainerDeliveryRequested != null) ContainerDeliveryRequested(container);
    }

    private void RaiseQueueChanged()
    {
        if (QueueChanged != null) QueueChanged();
    }

    /// <summary>
    /// Places the container in the first empty slot and returns that index, or -1 for null input or
    /// a full board. The jar is set to warehouse-board mode with manual delivery disabled and its
    /// events are subscribed.
    /// </summary>
    private int AddContainer(ConveyorContainer container)
    {
        if (container == null) return -1;
        var singleEmptyPosition = _containers.IndexOf((ConveyorContainer) null);
        if (singleEmptyPosition >= 0)
        {
            _containers[singleEmptyPosition] = container;
            _canReceiveHarvest.Set(HasSpace);
            _alertProviders.Add(container.WeedContainer); 
            if (!ContainersQueue.Contains(singleEmptyPosition)) ContainersQueue.Add(singleEmptyPosition);
            container.WeedContainer.SetManualDeliveringType(WeedContainerDeliveryTypes.Disable);
            container.WeedContainer.SetBuildingType(WeedContainerBuildingTypes.WarehouseBoard);
            container.WeedContainer.Select(false);
            container.WeedContainer.Changed += Container_Changed;
            container.DeliveryRequested += RequestDelivery;
            container.RemovingRequested += Container_OnRemovingRequested;
            RaiseQueueChanged();
            RaiseAlertChanged();
            return singleEmptyPosition;
        }

        return -1;
    }

    /// <summary>
    /// Unhooks the container and empties its slot; a null or unknown container is ignored. Silent
    /// removal skips compaction and notifications.
    /// </summary>
    private void RemoveContainer(ConveyorContainer container, bool silent = false)
    {
        var index = _containers.IndexOf(container);
        if (container == null || index < 0) return;

        container.WeedContainer.Changed -= Container_Changed;
        container.DeliveryRequested -= RequestDelivery;
        container.RemovingRequested -= Container_OnRemovingRequested;
        container.WeedContainer.SetBuildingType(WeedContainerBuildingTypes.WarehouseConveyor);
        container.WeedContainer.Select(false);
        _alertProviders.Remove(container.WeedContainer);
        _containers[index] = null;
        _canReceiveHarvest.Set(HasSpace);
        ContainersQueue.Remove(index);
        if (!silent)
        {
            ShiftContainersUp(index);
            RaiseQueueChanged();
            RaiseAlertChanged();
        }
    }

    /// <summary>
    /// Moves the empty slot at index toward the end while the next slot is occupied. Example: [A,
    /// null, B, C] with index 1 becomes [A, B, null, C] and then [A, B, C, null]; a second null
    /// stops the walk.
    /// </summary>
    private void ShiftContainersUp(int index)
    {
        while (index < _containers.Count - 1)
        {
            var nextPlace = index + 1;
            if (_containers[nextPlace] != null)
            {
                var curr = _containers[index];
                _containers[index] = _containers[nextPlace];
                _containers[nextPlace] = curr;
            }
            else
            {
                break;
            }

            index++;
        }

        ResetContainersQueue();
    }

    /// <summary>
    /// Brings the container at index to slot 0 by successive swaps, pushing earlier ones one slot
    /// back. Example: [A, B, C] with index 2 becomes [A, C, B] and then [C, A, B]. An index of -1
    /// leaves the order unchanged.
    /// </summary>
    private void ShiftContainersDown(int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            var curr = _containers[i];
            _containers[i] = _containers[i + 1];
            _containers[i + 1] = curr;
        }

        ResetContainersQueue();
    }

    private void ResetContainersQueue()
    {
        ContainersQueue.Clear();
        for (int i = 0; i < _containers.Count; i++)
        {
            if (_containers[i] != null)
            {
                ContainersQueue.Add(i);
            }
        }
    }

    private void Container_OnRemovingRequested(ConveyorContainer conveyorContainer)
    {
        RemoveContainer(conveyorContainer, false);
    }

    /// <summary>
    /// Forwards the jar change, refreshes CanReceiveHarvest and posts BuildingOverfilledMessage
    /// with true when no slot is empty, false otherwise.
    /// </summary>
    private void Container_Changed(WeedContainerController sender)
    {
        if (ContainerChanged != null) ContainerChanged(sender);
        _canReceiveHarvest.Set(HasSpace);
        if(HasSpace)
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(_warehouseBehaviourController,false));
        else
        {
            Messaging.GlobalMessageBus.Post(this, new BuildingOverfilledMessage(_warehouseBehaviourController,true));
        }

        RaiseAlertChanged();
    }

    public void Init(StorageState state, WarehouseBehaviourController warehouseBehaviourController)
    {
        _warehouseBehaviourController = warehouseBehaviourController;
        Init(state);
    }
    
    /// <summary>
    /// Creates Capacity empty slots, then rebuilds saved containers in order into the first free
    /// slots. Entries without a container state are skipped, and any beyond capacity are not placed
    /// because AddContainer returns -1.
    /// </summary>
    public void Init(StorageState state)
    {
        _containers = new System.Collections.ObjectModel.ObservableCollection<ConveyorContainer>(state.Capacity);
        for (int i = 0; i < state.Capacity; i++)
        {
            _containers.Add(null);
        }


        foreach (var containerState in state.Containers)
        {
            if (containerState.ContainerState == null)
                continue;
            var weedContainer = WeedContainerController.Create(containerState.ContainerState);
            weedContainer.SetBuildingType(WeedContainerBuildingTypes.WarehouseBoard);
            AddContainer(ConveyorContainer.Create(weedContainer));
        }

        _canReceiveHarvest.Set(HasSpace);
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// Only occupied slots are saved, so gaps are not kept: a reload packs the containers into the
    /// lowest slots.
    /// </summary>
    public StorageState GetState()
    {
        return new StorageState()
        {
            Containers = _containers
                .Where(c => c != null)
                .Select(c => c.GetState())
                .ToList(),
            Capacity = Capacity
        };
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }

    public IReadOnlyProperty<bool> CanReceiveHarvest
    {
        get { return _canReceiveHarvest; }
    }

    /// <summary>
    /// For a known token, drops the reservation, releases it on the jar, raises DeliveryReceived
    /// and returns the harvest the token carried; an unknown token yields an empty Harvest.
    /// </summary>
    public Harvest DeliveryFinished(HarvestDeliveryToken token)
    {
        var harvest = token.HarvestSent;
        ConveyorContainer reservedContainer;
        if (_reservedContainers.TryGetValue(token, out reservedContainer))
        {
            _reservedContainers.Remove(token);
            reservedContainer.WeedContainer.ReleaseReservation(token);
            if (DeliveryReceived != null) DeliveryReceived(reservedContainer);
            var pos = _containers.IndexOf(reservedContainer);
            if (pos > 0)
            {
                if (!ContainersQueue.Contains(pos))
                    ContainersQueue.Add(pos);
            }
            RaiseQueueChanged();
            return harvest;
        }

        return new Harvest();
    }

    public CityObjectIdentifier GetCityIdentifier()
    {
        throw new NotSupportedException(this.GetType().Name + " is not CityObject. Use owner of this object to get CityIdentifier");
    }

    /// <summary>
    /// Refused when no slot is empty or the token already holds a reservation. Slots are scanned
    /// from 0, and the first empty slot, or non-full jar whose capacity is at least the harvest
    /// amount, is reserved. Example: for [full jar, null] and amount 5, slot 0 is skipped and a new
    /// default container fills slot 1. A non-positive amount returns false.
    /// </summary>
    public bool DeliveryBegan(HarvestDeliveryToken token)
    {
        if (IsFull || _reservedContainers.ContainsKey(token))
        {
            return false;
        }

        Harvest harvest = token.HarvestSent;
        var i = 0;
        while (harvest.Amount > 0 && i < _containers.Count)
        {
            var container = _containers[i++];

            // An empty slot gets a new default container, reserved for the token before it is
            // added to the board; a jar left empty by a saved delivery is reserved again.
            if (container == null || (!container.WeedContainer.IsFull && container.WeedContainer.Capacity >= harvest.Amount))
            {
                if (container == null)
                {
                    container = ConveyorContainer.Create(ConveyorContainerState.CreateDefault());
                    container.WeedContainer.Reserve(token);
                    AddContainer(container);
                }
                else
                {
                    container.WeedContainer.Reserve(token);
                }

                _reservedContainers[token] = container;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only NoStock is ever reported, and only while every slot is occupied.
    /// </summary>
    public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
    {
        if (type == GameConstants.BuildingAlerts.AlertType.NoStock && IsFull)  return true;
        return false;
    }

    private void RaiseAlertChanged()
    {
        if (AlertsChanged != null) AlertsChanged();
    }

    #region new Dispatcher funcs

    public ContainersTransferSystem ContainersTransferSystem
    {
        get { return _warehouseBehaviourController.ContainersTransferSystem; }
    }

    /// <summary>
    /// Builds a new list of the occupied containers on each read.
    /// </summary>
    public List<ConveyorContainer> ConveyorContainers
    {
        get { return Containers.Where(c => c != null).ToList(); }
    }

    public int Add(ConveyorContainer container)
    {
        return AddContainer(container);
    }

    /// <summary>
    /// Places the container in the first empty slot like Add, and also refreshes the queue whenever
    /// its Locked state changes.
    /// </summary>
    public void Insert(int position, ConveyorContainer container)
    {
        Add(container);
        container.Locked.Changed += RaiseQueueChanged;
    }

    public void Remove(ConveyorContainer container)
    {
        RemoveContainer(container);
    }

    public void Move(ConveyorContainer container, int position)
    {
    }

    /// <summary>
    /// The old container is removed silently, so nothing is compacted and the new one fills the
    /// freed slot whenever that slot is the first empty one.
    /// </summary>
    public void Replace(ConveyorContainer oldContainer, ConveyorContainer newContainer)
    {
        RemoveContainer(oldContainer, true);
        Add(newContainer);
    }

    /// <summary>
    /// Out-of-range positions return null; an in-range empty slot also returns null.
    /// </summary>
    public ConveyorContainer GetContainer(int position)
    {
        if (position < 0 || position >= Containers.Count)
            return null;
        return Containers[position];
    }

    public bool HasAvailableSpace
    {
        get { return HasSpace; }
    }

    /// <summary>
    /// Returns -1 when the container is not on the board.
    /// </summary>
    public int GetPosition(ConveyorContainer container)
    {
        return Containers.IndexOf(container);
    }

    #endregion
}
