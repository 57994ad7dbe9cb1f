/*
 * Runs one warehouse building. It owns a storage, a list of conveyors sized from the building's
 * level info, and a delivery manager that moves one storage container to a conveyor at a time.
 * Init must run first: it builds the conveyors and the storage from saved state, resolves the city
 * delivery controller, then hooks TryDeliverContainer to storage queue changes, delivery state
 * changes, conveyor changes and link changes. Each of these events re-runs the selection: find the
 * least loaded linked conveyor, then pick a queued container by that conveyor's sorting type.
 * GetState saves conveyors, storage and delivery manager in a form Init reads back, and alert
 * queries are computed on demand from link and staff state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using System.Linq;
using Core.Audio;
using DependecyInjection;
using NotificationScripts;
using static GameConstants.BuildingAlerts;
using UnityEngine;
using BuildingConstants = GameConstants.BuildingConstants;
using Log = Logger;

public class WarehouseBehaviourController : IAlertEventsProvider, IWarehouseBehaviour
{
    #region Events
    public event Action<DeliverySystem.HarvestDeliveryToken> ToConveyorDeliveryFinished;
    /// <summary>
    /// Raised by RaiseAlertsChanged on every delivery attempt, staff collection change and conveyor
    /// staff assignment; listeners are expected to re-query ContainsType.
    /// </summary>
    public event Action AlertsChanged;
    #endregion

    #region Fields
    private ContainersTransferSystem _containersTransferSystem;
    /// <summary>
    /// Set in Init; IsLinked and HasNoRoutes resolve it themselves when it is still null, so alert
    /// queries made before Init do not dereference null.
    /// </summary>
    private ICityDeliveryController _deliveryController;
    #endregion

    #region Properties
    public IReadOnlyProperty<bool> CanReceiveHarvest { get { return _storage.CanReceiveHarvest; } }

    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders
    {
        get { return _alertProviders; }
    }
    public IObservableReadonlyCollection<ConveyorController> Conveyors
    {
        get { return _conveyors; }
    }

    public IBuildingController Building { get; private set; }

    public IEnumerable<IWorkingPlace> WorkingPlaces { get { return _conveyors.Cast<IWorkingPlace>(); } }

    public StorageController Storage
    {
        get { return _storage; }
    }

    public ContainersTransferSystem ContainersTransferSystem
    {
        get { return _containersTransferSystem; }
    }

    public WarehouseDeliveryManager WarehouseDeliveryManager { get { return _deliveryManager; } }

    /// <summary>
    /// Looked up from static data on every read, so it follows the building's current level; it is
    /// null when no behaviour exists or the level info is not a WarehouseLevelInfo.
    /// </summary>
    private BuildingBehaviourType.WarehouseLevelInfo CurrentLevelInfo
    {
        get
        {
            var behaviour = Game.Controller.StaticData.City.GetBuildingBehaviour( Building.Type );

            if( behaviour != null )
            {
                return behaviour.GetLevelInfo( Building.Level.Value ) as BuildingBehaviourType.WarehouseLevelInfo;
            }

            Log.Info.Log( "Can't find behaviour for " + Building.Id );
            return null;
        }
    }
    #endregion

    /// <summary>
    /// A conveyor's position in this list is its id (see AddConveyor and ResolveConveyor) and
    /// drives the group arithmetic; conveyors are only ever appended.
    /// </summary>
    private readonly ObservableCollection<ConveyorController> _conveyors = new ObservableCollection<ConveyorController>();
    /// <summary>
    /// Holds this controller first and the storage second, both added in Init.
    /// </summary>
    private readonly ObservableCollection<IAlertEventsProvider> _alertProviders = new ObservableCollection<IAlertEventsProvider>();
    private readonly StorageController _storage = new StorageController();
    private readonly WarehouseDeliveryManager _deliveryManager = new WarehouseDeliveryManager();

    public void Init(BuildingBehaviourState state,
        IBuildingController building)
    {
        // The cast yields null for any other state type, and that null is passed on unchanged.
        Init(state as WarehouseBehaviourState, building);
    }

    public void Init(WarehouseBehaviourState state, IBuildingController building)
    {
        Building = building;

        Building.Staff.CollectionChanged += BuildingStaff_OnCollectionChanged;
        Building.Look.ValueChanged += BuildingLookChanged;

        _alertProviders.Add(this);

        // The conveyor count comes from the level info, not the saved state: with ConveyorsCount 4
        // and two saved conveyors, two are restored and two are created empty, and saved entries
        // beyond the count are ignored.
        for ( int i = 0; i < CurrentLevelInfo.ConveyorsCount; ++i )
        {
            var conveyor = state.Conveyors.Count > i ? state.Conveyors[i] : ConveyorState.CreateEmpty();
            AddConveyor( conveyor );
        }

        var storage = state.Storage ?? StorageState.CreateEmpty();
        _storage.Init( storage, this );
        _alertProviders.Add( _storage );

        ReorderStaff();

        _deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();
        _deliveryController.ConveyorToSellhouse.LinkChanged += CityDeliveryController_OnLinkChanged;
        _containersTransferSystem = new ContainersTransferSystem( this );

        _deliveryManager.Init( this, state.DeliveryManager );
        // After all subscriptions are in place, the direct call starts a delivery from the
        // restored state without waiting for the first event.
        _storage.QueueChanged += TryDeliverContainer;
        _deliveryManager.DeliveryStateChange += TryDeliverContainer;
        TryDeliverContainer();
        // The observer is global, so HandleBoxTappedEvent filters out jars that belong to other
        // buildings.
        NotificationCenter.Instance.AddObserver(HandleBoxTappedEvent, "BoxWasTappedNotification", true);
    }

    public void DeInit()
    {
        Building.Staff.CollectionChanged -= BuildingStaff_OnCollectionChanged;
        Building.Look.ValueChanged -= BuildingLookChanged;
        _deliveryController.ConveyorToSellhouse.LinkChanged -= CityDeliveryController_OnLinkChanged;
        _storage.QueueChanged -= TryDeliverContainer;
        _deliveryManager.DeliveryStateChange -= TryDeliverContainer;
        NotificationCenter.Instance.RemoveObserver(HandleBoxTappedEvent, "BoxWasTappedNotification");
    }

    public BuildingBehaviourState GetState()
    {
        // Conveyors are saved in list order, so Init restores each one at the same index and
        // therefore the same id.
        return new WarehouseBehaviourState
                   {
                       Conveyors = Conveyors.Select( conveyor => conveyor.GetState() ).ToList(),
                       Storage = _storage.GetState(),
                       DeliveryManager = _deliveryManager.GetState()
                   };
    }

    public IWarehouseConveyor ResolveConveyor( int id )
    {
        // An id is a list index; anything out of range gives null rather than throwing.
        if ( id < 0 || id >= _conveyors.Count )
        {
            return null;
        }

        return _conveyors[ id ];
    }

    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        return GetConveyors(group).Cast<IWorkingPlace>();
    }

    /// <summary>
    /// Groups are equal contiguous slices of ConveyorsCount / level conveyors. Example: 6 conveyors
    /// at level 3 gives 2 per group, so index 4 is group 2. A level below 1 always gives group 0.
    /// </summary>
    public int GetGroupByConveyor( ConveyorController conveyor )
    {
        int group = 0;

        var level = Building.Level.Value;
        if ( level < 1 )
        {
            return 0;
        }

        var inGroupCount = CurrentLevelInfo.ConveyorsCount / level;

        var index = _conveyors.IndexOf(conveyor);
        group = index / inGroupCount;

        return group;
    }

    private void CityDeliveryController_OnLinkChanged( IWarehouseConveyor warehouseConveyor )
    {
        TryDeliverContainer();
    }

    private void TryDeliverContainer()
    {
        // Alerts are raised before any early return, so listeners refresh even when no delivery
        // starts.
        RaiseAlertsChanged();

        // Only one container is in transit at a time; the next attempt comes from the
        // DeliveryStateChange event when the current one ends.
        if( _deliveryManager.IsDelivering || Conveyors.Count() < 1 )
        {
            return;
        }

        // Picks the conveyor with the smallest LoadCount among those that are not full and have a
        // delivery link; the strict < keeps the earliest on ties, so loads 3, 1, 1 pick index 1.
        ConveyorController conveyor = null;
        var minCount = int.MaxValue;
        foreach ( var item in Conveyors )
        {
            if( item == null )
            {
                continue;
            }

            if ( !item.IsFull && item.DeliveryState.Value != DeliverySystem.HarvestDeliveryStates.NoDeliveryLink
                && item.LoadCount < minCount )
            {
                conveyor = item;
                minCount = item.LoadCount;
            }
        }
        // Without a suitable conveyor, the first conveyor's sorting type still selects a
        // container, so that container can be marked DestinationStorageIsNotReady.
        ConveyorContainer container = GetWeedContainerBySort( conveyor == null ? Conveyors[0].SortingType : conveyor.SortingType );

        if ( conveyor == null )
        {
            if ( container != null )
            {
                container.WeedContainer.SetManualDeliveringType( WeedContainerDeliveryTypes.DestinationStorageIsNotReady );
            }
            Log.Warning.Log(this, "No conveyor for delivering weedContainer's harvest ");
            return;
        }

        // A container that already holds a delivery token is already in transit and is not started
        // again.
        if ( container == null || container.WeedContainer.DeliveryToken.Value != null )
        {
            Log.Warning.Log(this, "No weedContainer for delivering");
            return;
        }

        var manager = DependencyResolver<ICityDeliveryController>.Resolve();
        var duration = manager.CalculateDeliveryDuration(this, conveyor);
        // The chosen container is marked before preprocessing starts; every other container was
        // reset to Disable by GetWeedContainerBySort.
        container.WeedContainer.SetManualDeliveringType( WeedContainerDeliveryTypes.WarehouseToConveyor );
        _deliveryManager.StartPreprocess( container, conveyor, duration );
    }
    /// <summary>
    /// Returns ordered container by conveyor sorting type
    /// </summary>
    /// <param name="type">Conveyor sorting type</param>
    /// <returns>Container object from storage</returns>
    private ConveyorContainer GetWeedContainerBySort( ConveyorSortingType type )
    {
        ConveyorContainer container = null;

        // Every container is reset to Disable first, so after a call only the container the caller
        // marks carries a delivery type.
        for( int i = 0; i < _storage.Containers.Count; ++i )
        {
            if( _storage.Containers[i] !=  null
                && _storage.Containers[i].WeedContainer != null
                && _storage.Containers[i].WeedContainer.DeliveryType != WeedContainerDeliveryTypes.Disable )
            {
                _storage.Containers[i].WeedContainer.SetManualDeliveringType( WeedContainerDeliveryTypes.Disable );
            }
        }

        // ContainersQueue holds indices into Containers; an empty queue means nothing can be
        // delivered.
        if( _storage.ContainersQueue.Count == 0 )
        {
            return container;
        }

        // Skips entries that are null, cannot deliver, are locked, or whose strain has no market
        // demand; the first remaining entry seeds the choice. HighDemand keeps a strictly larger
        // share and LowDemand a strictly smaller one, so ties keep the earlier queue entry.
        // Example shares 20, 50, 50: HighDemand takes the second, LowDemand the first.
        if( type != ConveyorSortingType.NoSorting ) 
        {
            IDemandController demandController = DependencyResolver<IDemandController>.Resolve();
            // Holds the share of the currently chosen container in both sorting modes.
            var lowestShare = 0;

            for( int i = 0; i < _storage.ContainersQueue.Count; ++i )
            {
                if( _storage.Containers[_storage.ContainersQueue[i]] == null
                    || _storage.Containers[_storage.ContainersQueue[i]].WeedContainer == null
                    || !_storage.Containers[_storage.ContainersQueue[i]].WeedContainer.CanDeliver
                    || _storage.Containers[_storage.ContainersQueue[i]].Locked )
                {
                    continue;
                }

                var demand = demandController.MarketDemands
                    .Find( d => d.Strain == _storage.Containers[_storage.ContainersQueue[i]].WeedContainer.PlantStrain.Value );

                if( demand == null )
                {
                    continue;
                }

                if( container == null )
                {
                    lowestShare = demand.MarketShare.Value;
                    container = _storage.Containers[_storage.ContainersQueue[i]];
                    continue;
                }


                switch ( type )
                {
                    case ConveyorSortingType.HighDemand:
                        if( demand.MarketShare.Value > lowestShare )
                        {
                            lowestShare = demand.MarketShare.Value;
                            container = _storage.Containers[_storage.ContainersQueue[i]];
                        }
                        break;
                    case ConveyorSortingType.LowDemand:
                        if( demand.MarketShare.Value < lowestShare )
                        {
                            lowestShare = demand.MarketShare.Value;
                            container = _storage.Containers[_storage.ContainersQueue[i]];
                        }
                        break;
                }
            }
        }

        // Used for NoSorting, or when no queued strain has a market demand: take the first queued
        // container that is not locked and can deliver.
        if( container == null )
        {
            for( int i = 0; i < _storage.ContainersQueue.Count; ++i )
            {
                ConveyorContainer cont = _storage.Containers[_storage.ContainersQueue[i]];
                if( cont == null || cont.Locked || !cont.WeedContainer.CanDeliver )
                {
                    continue;
                }

                container = cont;
                break;

            }
        }

        return container;
    }

    /// <summary>
    /// The notification is observed globally, so only a jar of this warehouse's storage or conveyors, or one that a
    /// conveyor delivers, becomes selected.
    /// </summary>
    private void HandleBoxTappedEvent(Notification notification)
    {
        // Each conveyor adds its own containers followed by its delivering container, which can be
        // null; hence the null check. The first container matched by reference is selected and the
        // search stops.
        var containers = _storage.ConveyorContainers.Concat(_conveyors.SelectMany(c => c.ConveyorContainers.Append(c.DeliveringContainer.Value)));
        foreach (var container in containers)
        {
            if (container != null && ReferenceEquals(container.WeedContainer, notification.Sender))
            {
                container.WeedContainer.Select(true);
                break;
            }
        }
    }

    private void BuildingStaff_OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs )
    {
        ReorderStaff();
        // Staff changes affect the Delivering and DeliveringAutomated alerts, so listeners are
        // told to re-query.
        RaiseAlertsChanged();
    }

    private void BuildingLookChanged( BuildingConstants.BuildingLook buildingLook )
    {
        // Only switching to the inside look changes audio; other looks leave playback as it is.
        var isInside = buildingLook == BuildingConstants.BuildingLook.Inside;

        if( isInside )
        {
            PlayInsideMusic();
        }
    }

    private void PlayInsideMusic()
    {
        IAudioManager audioManager = ViewController.Instance.AudioManager;
        // Both channels fade out over 0.5 before the new keys start. Without audio settings they
        // stay stopped, and an empty first key leaves its own channel silent.
        audioManager.MusicChannel.Stop( 0.5f );
        audioManager.NoiseChannel.Stop( 0.5f );

        if( Building.Type.audioSettings != null )
        {
            var musicKey = Building.Type.audioSettings.InsideMusicKeys.FirstOrDefault();
            if( !string.IsNullOrEmpty( musicKey ) )
            {
                audioManager.MusicChannel.Play( musicKey, true, 0.5f );
            }

            var noiseKey = Building.Type.audioSettings.InsideNoiseKeys.FirstOrDefault();
            if( !string.IsNullOrEmpty( noiseKey ) )
            {
                audioManager.NoiseChannel.Play( noiseKey, true, 0.5f );
            }
        }
    }

    private void ReorderStaff()
    {
    }

    private void CheckBuildingLevelChanged()
    {
        // Only adds the conveyors missing for the current level and never removes any; a negative
        // difference skips the loop.
        var conveyorsToCreage = CurrentLevelInfo.ConveyorsCount - _conveyors.Count;
        for ( int i = 0; i < conveyorsToCreage; ++i )
        {
            AddConveyor( null );
        }
    }

    private void AddConveyor( ConveyorState state )
    {
        var finalState = state ?? ConveyorState.CreateEmpty();

        // Passing the current count as the id makes the id equal the conveyor's index in the list.
        var conveyor = ConveyorController.Create( finalState, this, Building.DisplayName, _conveyors.Count );
        conveyor.AssignedStaff.Bind( RaiseAlertsChanged );

        _conveyors.Add( conveyor );
        // Any change on a conveyor retries delivery, since its load, fullness or link decides
        // which conveyor is eligible.
        conveyor.Changed += TryDeliverContainer;
    }

    /// <summary>
    /// This is a lazy iterator: the conveyor top-up and all checks run only when enumeration
    /// starts.
    /// </summary>
    private IEnumerable<ConveyorController> GetConveyors(int group)
    {
        CheckBuildingLevelChanged();

        var level = Building.Level.Value;

        // group equal to level passes this check. With 6 conveyors at level 3, group 3 covers
        // indices 6 and 7, so nothing is yielded and two errors are logged.
        if ( level < 1 || group > level)
        {
            yield break;
        }

        var inGroupCount = CurrentLevelInfo.ConveyorsCount / level;
        var sIndex = inGroupCount * group ;
        var eIndex = sIndex + inGroupCount;

        for ( var i = sIndex; i < eIndex; i++ )
        {
            if( _conveyors.Count > i )
            {
                yield return _conveyors[i];
            }
            else
            {
                Logger.Error.Log(this, Building.DisplayName + ": No conveyor for group " + group);
            }
        }
    }

    public Harvest DeliveryFinished( DeliverySystem.HarvestDeliveryToken token )
    {
        // Completion of incoming harvest is handled entirely by the storage.
        return _storage.DeliveryFinished( token );
    }

    public CityObjectIdentifier GetCityIdentifier()
    {
        return CityBuildingBehaviourIdentifier.Create( this );
    }

    public bool DeliveryBegan( DeliverySystem.HarvestDeliveryToken token )
    {
        return _storage.DeliveryBegan( token );
    }

    /// <summary>
    /// Each alert type is tested on its own: Delivering needs links and no staffed conveyor,
    /// DeliveringAutomated needs links and at least one staffed conveyor, and NoRoutes follows
    /// HasNoRoutes.
    /// </summary>
    public bool ContainsType( AlertType type )
    {
        if( type == AlertType.Delivering && !HasAssignedStuff() && IsLinked() )
        {
            return true;
        }

        if( type == AlertType.NoRoutes && HasNoRoutes() )
        {
            return true;
        }

        if( type == AlertType.DeliveringAutomated && HasAssignedStuff() && IsLinked() )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when every conveyor is linked to a sellhouse and the warehouse itself is linked
    /// from a growhouse; with no conveyors, only the growhouse link counts.
    /// </summary>
    private bool IsLinked()
    {
        if( _deliveryController == null )
        {
            _deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();
        }

        var result = true;
        for( int i = 0; i < _conveyors.Count; ++i )
        {
            if( !_deliveryController.ConveyorToSellhouse.IsLinked( _conveyors[i] ) )
            {
                result = false;
                continue;
            }
        }

        result = result && _deliveryController.GrowhouseToWarehouse.IsLinked( this );

        return result;
    }

    /// <summary>
    /// With at least one conveyor, this equals !IsLinked(): IsLinked requires every conveyor to be
    /// linked, so when it holds the first conveyor returns false. With no conveyors it is always
    /// true.
    /// </summary>
    private bool HasNoRoutes()
    {
        if( _deliveryController == null )
        {
            _deliveryController = DependencyResolver<ICityDeliveryController>.Resolve();
        }

        for( int i = 0; i < _conveyors.Count; ++i )
        {
            if( _deliveryController.ConveyorToSellhouse.IsLinked( _conveyors[i] ) && IsLinked() )
            {
                return false;
            }
        }
        return true;
    }

    private bool HasAssignedStuff()
    {
        // True as soon as any conveyor has staff assigned.
        for( int i = 0; i < Conveyors.Count; ++i )
        {
            if( Conveyors[i].AssignedStaff.Value != null )
            {
                return true;
            }
        }
        return false;
    }

    #region Events stuffs
    private void RaiseAlertsChanged()
    {
        // The null check covers the case where nothing has subscribed yet.
        if( AlertsChanged != null )
        {
            AlertsChanged();
        }
    }
    #endregion

    public override string ToString()
    {
        // Before Init, Building is null, and the text shows a placeholder instead of throwing.
        var bId = Building == null ? "<none>" : Building.Id;
        return "WarehouseBC|" + bId;
    }
}
