/*
 * Runs one timed transfer of a storage container onto a conveyor for a warehouse at a time.
 * StartPreprocess, or Restore during Init, creates a WarehouseDeliveryToken, wires it to the
 * container's weed-container controls and the conveyor's events, and starts its timer. A finish
 * moves the container through the transfer system, while the conveyor filling up or losing its
 * delivery link cancels. UnRegisterContainer undoes the wiring and clears the token.
 */
using System;
using DeliverySystem;
using GameProcessTokens;
using UnityEngine;

public class WarehouseDeliveryManager
{
  private ConveyorContainer _container;
  private ConveyorController _conveyor;
  private WarehouseBehaviourController _warehouse;
  private DateTime _startTime;
  private TimeSpan _duration;
  private bool _isDelivering;
  /// <summary>
  /// Mirrors the token's IsPaused and is not reset between deliveries, so a new delivery starts
  /// paused if the last one was paused.
  /// </summary>
  private bool isPause;

  private readonly Property<WarehouseDeliveryToken> _deliveryToken = new Property<WarehouseDeliveryToken>();
  public event Action DeliveryStateChange;

  public bool IsDelivering
  {
    get { return _isDelivering; }
  }

  public void Init(WarehouseBehaviourController warehouse, WarehouseManagerState state)
  {
    _warehouse = warehouse;
    Restore(state);
  }

  public void StartPreprocess(ConveyorContainer container, ConveyorController conveyor, TimeSpan duration)
  {
    // A second request while busy, or before Init, is ignored.
    if (_isDelivering || _warehouse == null)
    {
      return;
    }

    SetDeliveryState(true);

    // Clears any leftover wiring and token before taking the new container and conveyor.
    UnRegisterContainer(_container);
    _container = container;
    _conveyor = conveyor;

    _deliveryToken.Set(new WarehouseDeliveryToken());

    RegisterContainer(_container);

    _deliveryToken.Value.Begin(duration);
    _duration = duration;
    _startTime = DateTime.Now;
    if (isPause)
    {
      _deliveryToken.Value.Pause();
    }
  }

  private void RegisterContainer(ConveyorContainer container)
  {
    if (container != null && _deliveryToken.Value != null)
    {
      // Relies on _conveyor and _container having been assigned just before, as StartPreprocess
      // and Restore do.
      _conveyor.Changed += ChangeConveyor;
      _conveyor.DeliveryState.Changed += ChangeConveyor;
      _deliveryToken.Value.CreateTimer += _container.WeedContainer.SetupTimer;
      _deliveryToken.Value.Finished += FinishEvent;
      _deliveryToken.Value.IsPaused.ValueChanged += Pause;
      container.WeedContainer.DeliveredInstantly += _deliveryToken.Value.DeliverInstantly;
      container.WeedContainer.ResumedDelivering += _deliveryToken.Value.Resume;
      container.WeedContainer.PausedDelivering += _deliveryToken.Value.Pause;
      container.WeedContainer.SetManualDeliveringType(WeedContainerDeliveryTypes.WarehouseToConveyor);
    }
  }

  private void Pause(bool shouldPause)
  {
    isPause = shouldPause;
  }

  /// <summary>
  /// Every token handler is removed before the token is set to null, since after that its events
  /// can no longer be reached. The conveyor handlers are removed even when the container is null.
  /// </summary>
  private void UnRegisterContainer(ConveyorContainer container)
  {
    if (container != null)
    {
      container.WeedContainer.SetupTimer(null);

      if (_deliveryToken.Value != null)
      {
        _deliveryToken.Value.IsPaused.ValueChanged -= Pause;
        _deliveryToken.Value.CreateTimer -= _container.WeedContainer.SetupTimer;
        container.WeedContainer.DeliveredInstantly -= _deliveryToken.Value.DeliverInstantly;
        container.WeedContainer.ResumedDelivering -= _deliveryToken.Value.Resume;
        container.WeedContainer.PausedDelivering -= _deliveryToken.Value.Pause;
      }

    }

    if (_conveyor != null)
    {
      _conveyor.Changed -= ChangeConveyor;
      _conveyor.DeliveryState.Changed -= ChangeConveyor;
    }

    if (_deliveryToken.Value != null)
    {
      _deliveryToken.Value.Finished -= FinishEvent;
    }

    _conveyor = null;
    _container = null;

    _deliveryToken.Set(null);
  }

  public WarehouseManagerState GetState()
  {
    // When idle, a default state is saved; otherwise the container and conveyor are saved as their
    // list indices.
    if (_container == null || _deliveryToken.Value == null)
    {
      return WarehouseManagerState.CreateDefault();
    }

    var state = new WarehouseManagerState
    {
      Container = _warehouse.Storage.Containers.IndexOf(_container),
      conveyor = _warehouse.Conveyors.IndexOf(_conveyor),
      Duration = _duration,
      StartTime = _startTime,
      isPause = isPause,
      LeftTime = _deliveryToken.Value.Timer.RemainingTime,
    };
    return state;
  }

  private void Restore(WarehouseManagerState state)
  {
    // A container index of -1 means no delivery was in progress. The saved indices are used
    // directly and must be valid for the current lists.
    if (state != null && state.Container != -1)
    {
      _conveyor = _warehouse.Conveyors[state.conveyor];
      _container = _warehouse.Storage.Containers[state.Container];

      if (_container == null || _conveyor == null)
      {
        return;
      }

      SetDeliveryState(true);

      _duration = state.Duration;
      _startTime = state.StartTime;

      _deliveryToken.Set(new WarehouseDeliveryToken());

      RegisterContainer(_container);

      _deliveryToken.Value.RestoreDelivery(_startTime, _duration, state.LeftTime, state.isPause);
    }
  }

  private void Cancel()
  {
    // Cancellation is requested while the token is still wired, and then the wiring is removed.
    _deliveryToken.Value.RequestCancellation();
    UnRegisterContainer(_container);
    SetDeliveryState(false);
  }


  private void ChangeConveyor()
  {
    if (_deliveryToken.Value != null && _container != null)
    {
      // Cancels when the conveyor fills up or reports no delivery link.
      if (_conveyor.IsFull || _conveyor.DeliveryState.Value == HarvestDeliveryStates.NoDeliveryLink)
      {
        Cancel();
      }
    }
  }

  private void FinishEvent(WarehouseDeliveryToken token)
  {
    // forse collect in order to warehouse can deliver another container eventhough with a full conveyor
    _warehouse.Storage.ContainersQueue.Remove(_warehouse.Storage.Containers.IndexOf(_container));


    // Kept in locals because UnRegisterContainer nulls the fields before the transfer needs them.
    var container = _container;
    var conveyor = _conveyor;

    UnRegisterContainer(container);

    _warehouse.ContainersTransferSystem.TryMoveContainer(_warehouse.Storage, conveyor, container);

    SetDeliveryState(false);
  }

  private void SetDeliveryState(bool value)
  {
    _isDelivering = value;
    if (DeliveryStateChange != null)
    {
      DeliveryStateChange();
    }
  }
}
