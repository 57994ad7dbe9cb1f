/*
 * Models one harvest container: its capacity, loaded and reserved cell counts, current plant
 * strain, selection, position and role in harvest delivery. AddHarvest fills cells only up to what
 * is reserved, and DeleteHarvest empties them and clears the strain at zero load. Each strain
 * change moves the load counter's registration between strains. BeginDelivery stores a token whose
 * timer and finish events drive the delivering state, while Reserve and ReleaseReservation attach
 * and detach a token along with a reserved flag. Most changes end in RaiseChanged, and GetState
 * with Init(state) saves and restores the container.
 */
using System;
using static GameConstants.BuildingAlerts;
using DependecyInjection;
using PlantsModels;
using DeliverySystem;
using UnityEngine;

public class WeedContainerController : IAlertEventsProvider, IDeInitializable, IPositionable, ISelectable, IHarvestHolder,
    IWeedContainerController, IHarvestDeliverySource, IHasIdentifier, IController<WeedContainerState>, IStateOwner<WeedContainerState>
{
	/// <summary>
	/// Set only through SetManualDeliveringType; DontDelivering hides the deliver button.
	/// </summary>
	private WeedContainerDeliveryTypes _deliveryType;

    private WeedContainerBuildingTypes _buildingType;

    /// <summary>
    /// Cells promised to incoming harvest; they count in LoadedCells before anything arrives, and
    /// AddHarvest converts them into load.
    /// </summary>
    private readonly IntProperty _reservedCells = new IntProperty();

    /// <summary>
    /// Cells actually filled; this property object is what gets registered with the current strain.
    /// </summary>
    private readonly IntProperty _loadCount = new IntProperty();

    private readonly Property<PlantStrain> _plantStrain = new Property<PlantStrain>();

    private readonly BoolProperty _selected = new BoolProperty();

    private readonly Vector3Property _position = new Vector3Property();

    private readonly BoolProperty _reserved = new BoolProperty();

    private readonly Property<HarvestDeliveryToken> _deliveryToken = new Property<HarvestDeliveryToken>();

    /// <summary>
    /// Set when Init finds a saved delivery token; while true, IsDelivering is true and
    /// BeginDelivery refuses.
    /// </summary>
    private bool _IsWaitingForRestore;

    /// <summary>
    /// Private so instances come from Create or CreateEmpty, which both run Init.
    /// </summary>
    private WeedContainerController()
    {
    }

    public event Action<WeedContainerController> DeliveryRequested;

    public event Action<WeedContainerController> RemovingRequested;

    public event Action<WeedContainerController> Changed;

    public event Action PausedDelivering;

    public event Action ResumedDelivering;

    public event Action DeliveredInstantly;

    private int _capacity;
    private ITimerToken _timerDelivery;

    /// <summary>
    /// The explicit interface event forwards to ChangedBase, so interface subscribers get the same
    /// RaiseChanged notifications as the public Changed event.
    /// </summary>
    event Action<IWeedContainerController> IWeedContainerController.Changed
    {
        add { ChangedBase += value; }
        remove { ChangedBase -= value; }
    }

    private event Action<IWeedContainerController> ChangedBase;

    public event Action AlertsChanged;

    /// <summary>
    /// Accepts a delivery only when the container is full, idle, has no reserved cells and has a
    /// strain. On success it stores the token and subscribes to its timer creation and finish
    /// events, which later set and clear the delivery state.
    /// </summary>
    bool IHarvestDeliverySource.BeginDelivery(HarvestDeliveryToken token)
    {
        if (!CanDeliver || token == null || _IsWaitingForRestore)
        {
            Logger.Error.Log("Token in null " + (token == null) + " , Redy To delivery " + CanDeliver );
            return false;
        }
        _deliveryToken.Set(token, true);
        _deliveryToken.Value.CreateTimer += SetupTimer;
        _deliveryToken.Value.Finished += OnDeliveryFinished;
        RaiseChanged();
        return true;
    }

    void IHarvestDeliverySource.SubtractDeliveredHarvest(Harvest package)
    {
        DeleteHarvest(package);
    }

    public bool IsWaitingForRestore
    {
        get { return _IsWaitingForRestore; }
        set
        {
            _IsWaitingForRestore = value;
        }
    }

    public IReadOnlyProperty<PlantStrain> PlantStrain
    {
        get { return _plantStrain; }
    }

    public IReadOnlyProperty<HarvestDeliveryToken> DeliveryToken
    {
        get { return _deliveryToken; }
    }

    public IReadOnlyProperty<bool> Reserved
    {
        get { return _reserved; }
    }

    public ITimerToken Timer
    {
		get { return _timerDelivery; }
    }

    public string Id
	{ get; private set; }

    public int Capacity
    {
        get { return _capacity; }
    }

    public int LoadedCells
    {
        // Reserved cells count as loaded, so FreeCells and IsFull treat promised space as taken;
        // capacity 10, load 6, reserved 4 gives IsFull true.
        get { return _loadCount.Value + _reservedCells.Value; }
    }

    public int ReservedCells
    {
        get { return _reservedCells; }
    }

    public int FreeCells
    {
        get { return Capacity - LoadedCells; }
    }

    public WeedContainerDeliveryTypes DeliveryType
    {
        get { return _deliveryType; }
    }

    public WeedContainerBuildingTypes BuildingType
    {
        get { return _buildingType; }
    }

    public bool CanDeliver
    {
        // A container that is full only because of reservations cannot deliver, since
        // ReservedCells must also be zero.
        get { return IsFull && !IsDelivering && ReservedCells == 0 && PlantStrain.Value != null; }
    }

    public bool IsDelivering
    {
		// Delivering while a timer is attached or a restored token is still pending.
		get { return _timerDelivery != null || _IsWaitingForRestore; }
    }

    public bool IsFull
    {
        get { return LoadedCells == Capacity; }
    }

    public bool IsEmpty
    {
        get { return LoadedCells == 0; }
    }

    public bool IsShowDeliverButton
    {
        // Also hidden while reserved or when manual delivery is turned off.
        get { return CanDeliver && _deliveryType != WeedContainerDeliveryTypes.DontDelivering && !Reserved.Value; }
    }

    public IReadOnlyProperty<bool> IsSelected
    {
        get { return _selected; }
    }

    public Vector3Property Position
    {
        get { return _position; }
    }

    public string PlantStrainName
    {
        get { return _plantStrain.Value == null ? string.Empty : _plantStrain.Value.StrainName; }
    }

    public static WeedContainerController Create(WeedContainerState state)
    {
        var result = new WeedContainerController();
        result.Init(state);
        return result;
    }

    public static WeedContainerController CreateEmpty(int capacity)
	{
		var result = new WeedContainerController();
		result.Init(capacity);
		return result;
	}

    /// <summary>
    /// The strain is looked up by name through the resolved IPlantingController; an empty name
    /// leaves the container without a strain.
    /// </summary>
    public void Init(WeedContainerState state)
    {
        if (state == null)
        {
            throw new ArgumentNullException("state");
        }

        _capacity = state.Capacity;
        _loadCount.Set(state.Load);
		if (!string.IsNullOrEmpty(state.PlantType))
		{
			var gameplayController = DependencyResolver<IPlantingController>.Resolve();
			var strain = gameplayController.GetStrain(state.PlantType);
			ChangePlantStrain(strain);
		}
		else
		{
            ChangePlantStrain(null);
        }

        // A saved token re-registers this container for restore, and the waiting flag blocks new
        // deliveries until the public setter resets it.
        if (state.DeliveryToken != null)
        {
            _IsWaitingForRestore = true;
            state.DeliveryToken.RegisterForRestore(this);
        }
        // Id comes from the object's hash code and is not part of the saved state.
        Id = GetHashCode().ToString();
    }

	private void Init(int capacity)
	{
		_capacity = capacity;
		_loadCount.Set(0);
		ChangePlantStrain(null);
        Id = GetHashCode().ToString();
    }

    public void PauseDelivering()
    {
        if (PausedDelivering != null)
        {
            PausedDelivering();
        }
    }

    public void ResumeDelivering()
    {
        if (ResumedDelivering != null)
        {
            ResumedDelivering();
        }
    }

    /// <summary>
    /// Deselects and hides every window except the debug info window before notifying listeners.
    /// </summary>
    public void DeliverInstantly()
    {
        _selected.Set(false);
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptTypes(WindowType.DebugInfoWindow);

        if (DeliveredInstantly != null)
        {
            DeliveredInstantly();
        }
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// A reserved container is saved with zero load and no token; reserved cell counts are never
    /// saved.
    /// </summary>
    public WeedContainerState GetState()
    {
        return new WeedContainerState
        {
            PlantType = PlantStrainName,
            Load = _reserved ? 0 : _loadCount.Value,
            Capacity = _capacity,
            DeliveryToken = _reserved.Value ? null : HarvestDeliveryTokenState.CreateState(_deliveryToken.Value)
        };
    }

    /// <summary>
    /// Called through the token's CreateTimer event; storing the timer makes IsDelivering true.
    /// </summary>
    public void SetupTimer(ITimerToken timer)
    {
        _timerDelivery = timer;
        RaiseChanged();
    }

    public void SetManualDeliveringType(WeedContainerDeliveryTypes type)
    {
        if (_deliveryType == type)
        {
            return;
        }

        _deliveryType = type;
        RaiseChanged();
    }

    /// <summary>
    /// Ignored while delivering; otherwise the actual start of delivery is left to
    /// DeliveryRequested subscribers.
    /// </summary>
    public void RequestDelivery()
    {
		if (IsDelivering)
		{
			return;
		}
        if (DeliveryRequested != null)
        {
            DeliveryRequested(this);
        }
    }

    public Harvest AsHarvest()
    {
        return new Harvest(_plantStrain.Value, LoadedCells);
    }

	/// <summary>
	/// Adopts the harvest's strain when empty or strainless, and drops harvest of a different
	/// strain name. Only the part covered by reserved cells is loaded: with load 2, reserved 5 and
	/// amount 8, five cells move from reserved to loaded, giving load 7 and reserved 0, and the
	/// remaining 3 are not stored.
	/// </summary>
	public void AddHarvest(Harvest harvest, int forceAmount = 0)
	{
		if (LoadedCells == 0 || _plantStrain.Value == null)
		{
            ChangePlantStrain(harvest.PlantStrain);
		}
		else
		{
			if (PlantStrainName != harvest.PlantStrain.StrainName)
			{
				return;
			}
		}

		var needReserved = Mathf.Min(_reservedCells.Value, harvest.Amount);
		forceAmount = _loadCount.Value + needReserved;
		if (_reservedCells.Value > 0)
		{
            _reservedCells.Set(Mathf.Clamp(_reservedCells.Value - needReserved, 0, Capacity));
		}
		_loadCount.Set(Mathf.Clamp(forceAmount, 0, Capacity));
		RaiseChanged();
    }

    /// <summary>
    /// Strains are matched by reference. The load becomes LoadedCells minus the amount, floored at
    /// zero; since LoadedCells includes reserved cells, load 4, reserved 3 and amount 5 leave load
    /// 2 with reserved still 3.
    /// </summary>
    public void DeleteHarvest(Harvest harvest)
    {
		if(_plantStrain.Value != harvest.PlantStrain)
		{
			return;
		}

	    var amount = LoadedCells - Mathf.Min(LoadedCells, harvest.Amount);
	    amount = Mathf.Clamp(amount, 0, Capacity);
	    _loadCount.Set(amount);

		// Clearing the strain at zero load also unregisters the load counter from that strain.
		if (_loadCount == 0)
		{
            ChangePlantStrain(null);
		}
		RaiseChanged();
    }

    /// <summary>
    /// Switches to the harvest's strain if it differs, then adds the amount to the reserved cells.
    /// </summary>
    public void ReserveCells(Harvest harvest, int amount)
    {
		if (_plantStrain == null || _plantStrain.Value != harvest.PlantStrain)
		{
            ChangePlantStrain(harvest.PlantStrain);
		}

	    _reservedCells.Set(_reservedCells.Value + amount);
    }

    /// <summary>
    /// Sets the reservation to 10 cells and attaches the token's timer. CleanUp then empties the
    /// current contents, and the sent harvest is loaded against that reservation; a sent amount of
    /// 10 ends at load 10, reserved 0.
    /// </summary>
    public void Reserve(HarvestDeliveryToken token)
	{
        _reservedCells.Set(10);
		_reserved.Set(true);
        _deliveryToken.Set(token);
        _deliveryToken.Value.CreateTimer += SetupTimer;
		CleanUp();
        AddHarvest(token.HarvestSent);
    }

    /// <summary>
    /// Ignores any token other than the stored one. Clearing the timer and reserved flag ends the
    /// delivering state unless a restore is pending.
    /// </summary>
    public void ReleaseReservation(HarvestDeliveryToken token)
    {
        if (_deliveryToken.Value != token)
        {
            return;
        }
        _deliveryToken.Set(null);
        _timerDelivery = null;
        _reserved.Set(false);
		RaiseChanged();
    }

    /// <summary>
    /// Ignores events from a token other than the stored one, or from a token not yet finished, and
    /// then unsubscribes both handlers before dropping the token.
    /// </summary>
    private void OnDeliveryFinished(HarvestDeliveryToken token)
    {
        if (_deliveryToken.Value != null && _deliveryToken.Value != token ||
			!token.HasFinished)
        {
            return;
        }

        if (_deliveryToken.Value != null)
        {
            _deliveryToken.Value.Finished -= OnDeliveryFinished;
            _deliveryToken.Value.CreateTimer -= SetupTimer;
        }
        _deliveryToken.Set(null);
        RaiseChanged();
    }

    public void Select(bool value)
    {
        _selected.Set(value);
    }

    /// <summary>
    /// DeleteHarvest with the full LoadedCells amount brings load to zero and clears the strain,
    /// while reserved cells stay as they were.
    /// </summary>
    public void CleanUp()
    {
		if (_plantStrain.Value != null)
		{
			DeleteHarvest(AsHarvest());
		}
	    _selected.Set(false);
    }

    /// <summary>
    /// Empties the container before announcing removal, so listeners see it without contents.
    /// </summary>
    public void RequestRemoving()
    {
		CleanUp();
        if (RemovingRequested != null)
        {
            RemovingRequested(this);
        }
    }

    public void SetBuildingType(WeedContainerBuildingTypes buildingType)
    {
        _buildingType = buildingType;
    }

    /// <summary>
    /// Acts only when Set reports a change; the load counter is then registered only with the
    /// current strain.
    /// </summary>
    private void ChangePlantStrain(PlantStrain strain)
    {
        var previousStrain = _plantStrain.Value;
		if (!_plantStrain.Set(strain))
        {
            return;
        }

        if (previousStrain != null)
        {
            previousStrain.UnregisterContainer(_loadCount);
        }

        if (strain != null)
        {
            strain.RegisterContainer(_loadCount);
        }
	}

    /// <summary>
    /// Alerts are refreshed together with both Changed events, because ContainsType depends on
    /// fullness.
    /// </summary>
    private void RaiseChanged()
    {
        if (Changed != null)
        {
            Changed(this);
        }

        if (ChangedBase != null)
        {
            ChangedBase(this);
        }

        if (AlertsChanged != null)
        {
            AlertsChanged();
        }
    }

    /// <summary>
    /// Only the Deliver alert is reported, and only while full, with reserved cells counted toward
    /// fullness.
    /// </summary>
    public bool ContainsType(AlertType type)
    {
        if (type == AlertType.Deliver)
        {
            if (IsFull)
            {
                return true;
            }
        }
        return false;
    }

    public void RaiseAlertChanged()
    {
        if (AlertsChanged != null)
            AlertsChanged();
    }
}
