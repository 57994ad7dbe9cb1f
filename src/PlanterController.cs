/*
 * Runs one grow-house planter. It holds at most one plant and listens to that plant's watering,
 * grow-completed and grow-timer changes, turning them into PlanterEvent notifications, sounds and
 * a recomputed alert set. An assigned employee whose post is Staff harvests grown plants
 * automatically and, with Autoplanting on, replants the remembered strain from the planting
 * controller's seeds. Create sets Owner and the building buffs before Init, because Init builds
 * the plant with those buffs and Harvest and AddPlant call into Owner. GetState and Init
 * round-trip the plant, the last strain name, the autoplanting flag and the id.
 */
using System;
using System.Collections.Generic;
using PlantsModels;
using UnityEngine;

public class PlanterController : IAlertEventsProvider, IDeInitializable, IPositionable, ISelectable<IPlanterController>, IPlanterController, ISelectable, IWorkingPlace, IHasIdentifier, IController<PlanterState>, IStateOwner<PlanterState>
{
	/// <summary>
	/// Alert types currently shown for this planter; rebuilt from scratch on every
	/// RaiseUpdateAlerts call.
	/// </summary>
	private readonly HashSet<GameConstants.BuildingAlerts.AlertType> _alerts;
	private readonly Property<IEmployee> _assignedStaff;
	private PlantsModels.IPlant _currentPlant;

	private readonly Vector3Property _position;
	private readonly Property<bool, IPlanterController> _isSelected;

	/// <summary>
	/// Last watering-period value seen by the watering handler, so the watering-can sound plays
	/// only on a change from false to true.
	/// </summary>
	private bool _prevWateringState;
    /// <summary>
    /// Buffs given to new plants and reported by Buffs while the planter is empty; Create replaces
    /// this default instance through AddBuildingBuffs.
    /// </summary>
    private IReadOnlyBuffs _buildingBuffs;
    /// <summary>
    /// Strain that Plant and CanPlant look up seeds for; set from the saved name in Init and from
    /// the harvested plant in OnPlantHarvestSuccees.
    /// </summary>
    private PlantStrain _currentStrain;

	/// <summary>
	/// HasPlant, Autoplanting and GlobalPosition stay null until Init creates them.
	/// </summary>
	public PlanterController()
	{
		_assignedStaff = new Property<IEmployee>();
		_position = new Vector3Property();
        _buildingBuffs = new Buffs();
		_alerts = new HashSet<GameConstants.BuildingAlerts.AlertType>();
		_isSelected = new Property<bool, IPlanterController>(this);
	}

	public event Action AlertsChanged;

	public event Action<IPlanterController, PlanterEvent> PlanterEvent;

	public event Action<IPlant> OnPlantStrainAdded;

	IReadOnlyProperty<bool> ISelectable.IsSelected
	{
		get { return _isSelected; }
	}

	public bool ContainsType(GameConstants.BuildingAlerts.AlertType type)
	{
		return _alerts.Contains(type);
	}

	/// <summary>
	/// Rebuilds the alert set from the current plant and staff, then raises AlertsChanged. An empty
	/// planter shows only Plant. With a plant, Water is added while its watering period is active,
	/// and Harvest or HarvestAutomated when it can be harvested; Growing or GrowingAutomated
	/// appears only if neither was added. For example, a harvestable plant in its watering period
	/// with someone attached yields Water and HarvestAutomated.
	/// </summary>
	private void RaiseUpdateAlerts()
	{
		_alerts.Clear();
		if (CurrentPlant != null)
		{
			// Worker - show type only (including "Automated")
			if (CurrentPlant.WateringPeriodActive.Value)
			{
				_alerts.Add(GameConstants.BuildingAlerts.AlertType.Water);
			}

			if (CurrentPlant.CanHarvest)
			{
				if (AssignedStaff.Value != null)
				{
					_alerts.Add(GameConstants.BuildingAlerts.AlertType.HarvestAutomated);
				}
				else
				{
					_alerts.Add(GameConstants.BuildingAlerts.AlertType.Harvest);
				}
			}

			if (_alerts.Count == 0)
			{
				if (AssignedStaff.Value != null)
				{
					_alerts.Add(GameConstants.BuildingAlerts.AlertType.GrowingAutomated);
				}
				else
				{
					_alerts.Add(GameConstants.BuildingAlerts.AlertType.Growing);
				}
			}
		}
		else
		{
            _alerts.Add(GameConstants.BuildingAlerts.AlertType.Plant);
		}

		if (AlertsChanged != null) AlertsChanged();
	}

	public string PostDescription { get; set; }

	public IReadOnlyProperty<IEmployee> AssignedStaff { get { return _assignedStaff; } }

	/// <summary>
	/// Replaces any current assignee, then lets a Staff-post employee act at once: harvest comes
	/// first so the emptied planter can be replanted.
	/// </summary>
	public void AttachStaff(IEmployee e)
	{
		if (_assignedStaff.Value != null)
		{
			DetachStaff(_assignedStaff.Value);
		}
		_assignedStaff.Set(e);
		TryHarvestByStaff();
		// Covers a planter that was already empty; after a successful harvest, Harvest itself has
		// already tried to replant.
		TryPlantByStaff();
	}

	/// <summary>
	/// Clears the assignment only when e is the current assignee; any other employee is ignored.
	/// </summary>
	public void DetachStaff(IEmployee e)
	{
		if (_assignedStaff.Value == e)
		{
			_assignedStaff.Set(null);
		}
	}

	/// <summary>
	/// A Staff-post employee at the planter harvests a grown plant and, with autoplanting on,
	/// plants the last strain again into the empty planter.
	/// </summary>
	private void TryHarvestByStaff()
	{
		if (HasWorkingStaff() && CanHarvest())
		{
			Harvest();
		}
    }

	/// <summary>
	/// True only when someone is assigned and that employee's post is Staff; other posts never
	/// trigger automatic harvesting or planting.
	/// </summary>
	private bool HasWorkingStaff()
	{
		return _assignedStaff.Value != null && _assignedStaff.Value.Human.Post.Value == HumanCharacteristic.Post.Staff;
	}

    public bool CanHarvest()
    {
        if (CurrentPlant != null)
            return CurrentPlant.CanHarvest;
        return false;
    }

    /// <summary>
    /// Replants only into an empty planter, with a Staff-post employee assigned, Autoplanting on
    /// and a seed of the remembered strain with a positive count.
    /// </summary>
    private void TryPlantByStaff()
    {
        if (HasWorkingStaff() && Autoplanting.Value && CurrentPlant == null && CanPlant())
        {
            Plant();
        }
    }

    /// <summary>
    /// Turning Autoplanting on lets an already assigned staff employee replant straight away.
    /// </summary>
    private void Autoplanting_OnValueChanged(bool autoplanting)
    {
        TryPlantByStaff();
    }

    public string Id { get; private set; }

    /// <summary>
    /// Setting a different plant moves the watering, grow-completed and grow-time subscriptions
    /// from the old plant to the new one and updates HasPlant; assigning the same plant again does
    /// nothing. HasPlant must already exist, which is why Init creates it before assigning the
    /// plant.
    /// </summary>
    public IPlant CurrentPlant
    {
        get { return _currentPlant; }
        private set
        {
            if (_currentPlant == value)
            {
                return;
            }

            if (_currentPlant != null)
            {
                CurrentPlant.WateringPeriodActive.ValueChanged -= Plant_WateringPeriodActive_OnValueChanged;
                CurrentPlant.GrowController.GrowCompleted.ValueChanged -= Plant_GrowCompleted_OnValueChanged;
				CurrentPlant.GrowController.TargetTimeChanged -= OnPlantsGrowTimeChange;
            }

            _currentPlant = value;

            if (_currentPlant != null)
            {
                CurrentPlant.WateringPeriodActive.ValueChanged += Plant_WateringPeriodActive_OnValueChanged;
                CurrentPlant.GrowController.GrowCompleted.ValueChanged += Plant_GrowCompleted_OnValueChanged;
				CurrentPlant.GrowController.TargetTimeChanged += OnPlantsGrowTimeChange;
			}

            HasPlant.Set(_currentPlant != null);
        }
    }

	public IPlanterOwner Owner { get; set; }

	public Vector3Property Position { get { return _position; } }

	public Property<bool> HasPlant { get; private set; }

	public Property<bool> Autoplanting { get; private set; }

	public IAlertEventsProvider AlertsQueue { get { return this; } }

	public IReadOnlyProperty<bool, IPlanterController> IsSelected { get { return _isSelected; } }

    /// <summary>
    /// Reports the plant's buffs while a plant exists, otherwise the building buffs.
    /// </summary>
    public IReadOnlyBuffs Buffs {get {return CurrentPlant == null ? _buildingBuffs : CurrentPlant.Buffs;}}

    public Waypoint IdleWaypoint { get; private set; }

    public Waypoint PlantWaypoint { get; private set; }

    public Waypoint HarvestWaypoint { get; private set; }

    public Waypoint WaterWaypoint { get; private set; }

	public Vector3Property GlobalPosition { get; private set; }
    public bool IsNeedDropSeed { get; set; }

    /// <summary>
    /// Must run once before use: it creates the properties, restores the plant from its saved state
    /// with the building buffs and then computes the initial alerts.
    /// </summary>
    public void Init(PlanterState state)
    {
        IsNeedDropSeed = true;
        HasPlant = new Property<bool>();
        Autoplanting = new Property<bool>(state.Autoplanting);
        Autoplanting.ValueChanged += Autoplanting_OnValueChanged;
        GlobalPosition = new Vector3Property();
        Id = state.Id;
        CurrentPlant = state.CurrentPlant != null ? PlantEntity.Create(state.CurrentPlant, _buildingBuffs) : null;

        // The strain is restored even for an empty planter, so autoplanting can reuse it.
        var strain = Game.Controller.User.Planting.GetStrain(state.LastPlantStrainName);
        SetCurrentStrain(strain);
        RaiseUpdateAlerts();
    }


	/// <summary>
	/// Clearing the plant through the setter detaches this planter's handlers from it.
	/// </summary>
	public void DeInit()
	{
		CurrentPlant = null;
	}

	public PlanterState GetState()
	{
		var state = new PlanterState();
		if (CurrentPlant != null)
		{
			state.CurrentPlant = CurrentPlant.GetState();
		}
        if (_currentStrain!=null)
            state.LastPlantStrainName = _currentStrain.StrainName;

	    state.Autoplanting = Autoplanting;
        state.Id = Id;

		return state;
	}
    public string GetId()
    {
        return Id;
    }

    private void AddBuildingBuffs(IReadOnlyBuffs buffs)
    {
        _buildingBuffs = buffs;
    }

    public void SetCurrentStrain(PlantsModels.PlantStrain strain)
    {
        _currentStrain = strain;
    }
    /// <summary>
    /// Disposes and drops the plant without harvesting and leaves the remembered strain unchanged;
    /// an Idle event and fresh alerts follow.
    /// </summary>
    public void RemoveCurrentPlant()
    {
        if(CurrentPlant == null)
        {
            return;
        }
        CurrentPlant.Dispose();
        CurrentPlant = null;
        if (PlanterEvent != null)
			PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.Idle });
        RaiseUpdateAlerts();
    }
	/// <summary>
	/// Reacts only when growth becomes complete: notifies, refreshes alerts, plays the secateur
	/// sound and lets staff harvest.
	/// </summary>
	private void Plant_GrowCompleted_OnValueChanged(bool value)
	{
		if (!value)
		{
			return;
		}

		if(PlanterEvent != null) PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.GrowCompleted});
		RaiseUpdateAlerts();
		PlaySecateurSfx();
		TryHarvestByStaff();
	}

	private void Plant_WateringPeriodActive_OnValueChanged(bool value)
	{
        if (value)
		{
            // Example: values false, true, true play the sound once, on the first true.
            if(_prevWateringState != value) 
                PlayWateringCanSfx();
            if (PlanterEvent != null)
				PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.WateringPeriodStarted});
		}
		else
		{
			if (PlanterEvent != null)
				PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.WateringPeriodFinished});
		}
	    _prevWateringState = value;
		RaiseUpdateAlerts();
	}

	/// <summary>
	/// Asks the owner to accept the harvest; on refusal only HarvestFailed is raised and the plant
	/// stays. On success the seed drop and experience run while CurrentPlant is still set, because
	/// TryDropSeed reads its strain, and only then is the plant cleared, Harvested raised and
	/// replanting tried.
	/// </summary>
	public void Harvest()
	{
		if (!Owner.TryHarvest(this))
		{
            if (PlanterEvent != null)
                PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.HarvestFailed });

            return;
		}

        if (IsNeedDropSeed)
        {
            TryDropSeed();
        }

	    TryDropExp();

		OnPlantHarvestSuccees();
        if (PlanterEvent != null)
            PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.Harvested });
        RaiseUpdateAlerts();
        TryPlantByStaff();
	}

	/// <summary>
	/// Posts GrowTimerStarted when the grow timer stops, or when it runs while the owning grow
	/// house has no staff; a running timer with staff present posts nothing. Owner is read as a
	/// GrowHouseBehaviourController to reach its building's staff.
	/// </summary>
	private void OnPlantsGrowTimeChange(SystemDateTimer timer)
	{
		var IsTimerWork = timer.IsRunning;
		var growhousebehaviourcontroller = Owner as GrowHouseBehaviourController;
		var staffPresent = new List<IEmployee>(growhousebehaviourcontroller.Building.Staff.EnumerateValues());

        if (IsTimerWork && staffPresent.Count == 0 || !IsTimerWork)
        {
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new GrowTimerStarted(timer, IsTimerWork));
        }

	}

	/// <summary>
	/// Completion callback of a dropped seed pickup: credits the pickup's strain and count to the
	/// planting controller.
	/// </summary>
	private void OnPickupCompleted(PickupSeed pickup)
    {
        IPlantingController plantingController = DependecyInjection.DependencyResolver<IPlantingController>.Resolve();
        plantingController.AddSeed(pickup.Strain, pickup.Count);
    }

	/// <summary>
	/// Remembers the harvested strain for replanting and clears the plant; unlike
	/// RemoveCurrentPlant it does not call Dispose.
	/// </summary>
	private void OnPlantHarvestSuccees()
	{
		CurrentPlant.GrowController.GrowCompleted.ValueChanged -= Plant_GrowCompleted_OnValueChanged;
		_currentStrain = CurrentPlant.Strain;
		CurrentPlant = null;
		HasPlant.Set(false);
		PlayCutSfx();
	}

	/// <summary>
	/// Checks only that a seed object exists for the remembered strain; CanPlant also requires a
	/// positive count.
	/// </summary>
	public void Plant()
    {
        IPlantingController plantingController = DependecyInjection.DependencyResolver<IPlantingController>.Resolve();
        PlantSeed seed = plantingController.GetSeed(_currentStrain);

        if (seed == null)
        {
	        return;
        }

        AddPlant(_currentStrain);

	    if(PlanterEvent != null) PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.Planted });
    }

    public bool CanPlant()
    {
        IPlantingController plantingController = DependecyInjection.DependencyResolver<IPlantingController>.Resolve();
        PlantSeed seed = plantingController.GetSeed(_currentStrain);

        return seed != null && seed.Count.Value > 0;
    }

    /// <summary>
    /// Returns false when the planter is occupied or plant creation yields null. Otherwise it takes
    /// one seed of the strain from the planting controller, informs the owner, raises
    /// OnPlantStrainAdded, refreshes alerts and plays the drop sound.
    /// </summary>
    public bool AddPlant(PlantStrain strain)
	{
		if (CurrentPlant != null)
		{
			return false;
		}

		CurrentPlant = PlantsModels.PlantEntity.Create(strain, _buildingBuffs);
        if (CurrentPlant == null)
		{
			return false;
		}
        IPlantingController plantingController = DependecyInjection.DependencyResolver<IPlantingController>.Resolve();
        plantingController.RemoveSeed(strain);// Remove seed from plantingController

        Owner.OnNewPlantAdding(this);

        if (OnPlantStrainAdded != null)
            OnPlantStrainAdded(CurrentPlant);

		RaiseUpdateAlerts();
		MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Drop");

		return true;
	}

	/// <summary>
	/// Does nothing on an empty planter.
	/// </summary>
	public void WateringStart()
	{
		if (CurrentPlant == null)
		{
			return;
		}

        CurrentPlant.DoWatering();
        if (PlanterEvent != null)
		    PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.WateringStarted });
	}

	public void WateringEnd(IPlant plant)
	{
        if (PlanterEvent != null)
		    PlanterEvent(this, new PlanterEvent() { Type = PlanterEventType.WateringFinished });
    }

    private void PlayWateringCanSfx()
    {
        if (IsInsideCurrentBuilding())
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("WateringCan");
    }

	private void PlaySecateurSfx()
    {
        if (IsInsideCurrentBuilding())
		    MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Secateurs");
    }

	private void PlayCutSfx()
    {
        if (IsInsideCurrentBuilding())
		    MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Cut");
    }

    /// <summary>
    /// Sounds play only while the player is inside a Manufacture building whose grow-house
    /// behaviour lists this planter, so planters elsewhere stay silent.
    /// </summary>
    private bool IsInsideCurrentBuilding()
    {
        var currentBuilding = Game.Controller.City.GetBuildingInInside();
        if (currentBuilding != null && currentBuilding.Type.Type == GameConstants.BuildingConstants.BuildingType.Manufacture)
        {
            GrowHouseBehaviourController behaviourController = currentBuilding.Behaviour as GrowHouseBehaviourController;
            if (behaviourController != null && behaviourController.Planters.Contains(this))
                return true;
        }
        return false;
    }

    private void TryDropExp()
    {
        IExperienceController experianceController = DependecyInjection.DependencyResolver<IExperienceController>.Resolve();
        experianceController.AddExperianceViaPickup(this, ExperienceType.Harvesting);
    }

    /// <summary>
    /// A seed drops when a uniform random value in [0, 1] falls below SeedHarvestDropPercent; the
    /// drop is one seed of the current strain, posted as a pickup whose completion calls
    /// OnPickupCompleted.
    /// </summary>
    private void TryDropSeed()
    {
        var dropSeed = UnityEngine.Random.value < GameConstants.Strain.SeedHarvestDropPercent;

        if (dropSeed)
        {
            var pickupSeed = new PickupSeed(CurrentPlant.Strain, 1, OnPickupCompleted);
            pickupSeed.Source = this;
            Core.Messaging.Messaging.GlobalMessageBus.Post(this, pickupSeed);
        }
    }

	public void Select(bool value)
	{
		_isSelected.Set(value);
	}

    /// <summary>
    /// Owner, description and building buffs are set before Init, because Init creates the plant
    /// with those buffs.
    /// </summary>
    public static PlanterController Create(PlanterState state, IPlanterOwner owner, IReadOnlyBuffs buffs, string postDescription)
    {
        PlanterController controller = new PlanterController();
        controller.Owner = owner;
        controller.PostDescription = postDescription;
        controller.AddBuildingBuffs(buffs);
        controller.Init(state);
        return controller;
    }
}
