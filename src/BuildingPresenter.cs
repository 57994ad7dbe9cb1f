/*
 * Ties one building's scene objects to its IBuildingController. Init subscribes to the
 * controller's look, level, staff and selection values, to the bought flag while the building is
 * unbought, and to drag-zone and human-dragged events; OnDestroy removes those subscriptions. Look
 * changes switch between the outside, inside and none object sets and their colliders. Staff slots
 * are StandbyPoints indexed like Controller.Staff: a human is reserved on a point and walked
 * there, and when the waypoint ends the employee is added and attached to the point's working
 * places, which LinkStanbyPointsAndWorkplaces maps per level. Purchase and upgrade calls play
 * particles, sounds and a spend-money notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Core.Audio;
using static GameConstants.BuildingAlerts;
using GameRolesBehaviourSystem;
using InventorySystem.Models;
using NotificationScripts;
using UnityEngine;
using Object = UnityEngine.Object;

public class BuildingPresenter : MonoBehaviour, IHasIdentifier, IInteractable
{
    /// <summary>
    /// Identifier exposed as Id; it comes from this serialized field, not from the controller.
    /// </summary>
    [SerializeField] string _id;
    [SerializeField] GameObject[] _outsideView;
    [SerializeField] GameObject[] _insideView;
    /// <summary>
    /// These objects stay active in both the inside and outside looks and are hidden only for the
    /// None look.
    /// </summary>
    [SerializeField] GameObject[] _noneView;
    /// <summary>
    /// Staff slots: point i matches Controller.Staff[i] and, for i below Controller.Level,
    /// working-place group i.
    /// </summary>
    [SerializeField] StandbyPoint[] _staffPoints;
    [SerializeField] Waypoint[] _insidePoints;
    [SerializeField] Waypoint[] _outsidePoints;
    [SerializeField] Transform _centerViewPoint;
    [SerializeField] Transform _topViewPoint;
    /// <summary>
    /// Enabled only while the look is Outside; IsInteractive changes also require the building to
    /// be interactive.
    /// </summary>
    [SerializeField] Collider[] _outsideColliders;
    [SerializeField] OutsideWaypointZoneController _nearestOutsideWaypoint;
    [SerializeField] DragAndDropZone _dragAndDropZone;
    [SerializeField] BlinkComponent _blinkComponent;
    [SerializeField] GameZone _gameZone;
    [SerializeField] BuildingItemsComponent _buildingItemsComponent;
    
    /// <summary>
    /// Set once a drag hover opens the inside view, so a long hover opens it only once until the
    /// hover condition resets.
    /// </summary>
    bool _focusCalled;
    /// <summary>
    /// Real-time timestamp of the last drag entry, used for the 0.75-second hover delay.
    /// </summary>
    float _timeDragZoneEnter;
    BuildingAlertsSpritesPresenter _alertsPresenter;
    readonly Property<bool, IInteractable> _isInteractive;
    /// <summary>
    /// Maps each staff point to its group's working places; rebuilt whenever Controller.Level
    /// changes and read by InitStaff and AddStaff, whose dictionary lookups throw for a point with
    /// no entry.
    /// </summary>
    readonly Dictionary<StandbyPoint, List<IWorkingPlace>> _standbyPointsLinks = new Dictionary<StandbyPoint, List<IWorkingPlace>>();

    public BuildingPresenter()
    {
        // Created in the constructor because a field initializer can't pass this as the property's
        // owner.
        _isInteractive = new Property<bool, IInteractable>(this);
    }
    
    public IBuildingController Controller { get; private set; }
    public Vector3 AlertPosition => _topViewPoint.position;
    public Vector3 CenterViewPoint => _centerViewPoint.position;

    #region IBuildingController

    public string Id => _id;
    public string DisplayName => Controller.DisplayName;
    public string Corporation => Controller.Corporation;
    public int UpgradePrice => Controller.UpgradePrice;
    public float Footfall => Controller.Footfall;
    public float Suspicion => Controller.Suspicion;
    public IEnumerable<IEmployee> Staff => Controller.Staff.EnumerateValues();
    public IEnumerable<AppliedItem> Items => Controller.Items.EnumerateValues();

    public GameZone GameZone => _gameZone;

    public int MaxCellsCount => Controller.CellsCount.Value;

    public bool IsBuidingBought => Controller.IsBought.Value;

    #endregion
    
    #region IBuildingType

    public GameConstants.BuildingConstants.BuildingType Type => Controller.Type.Type;
    public GameConstants.BuildingConstants.BuildingSize Size => Controller.Type.Size;
    public GameConstants.BuildingConstants.BuildingZone Zone => Controller.Type.Zone;

    #endregion
    
    /// <summary>
    /// Falls back to the Waypoint components on the staff points when no inside points are set, and
    /// returns null, not an empty sequence, when neither array has entries.
    /// </summary>
    public IEnumerable<Waypoint> InsidePoints
    {
        get
        {
            if (_insidePoints != null && _insidePoints.Length > 0)
                return _insidePoints;
            
            if (_staffPoints != null && _staffPoints.Length > 0)
                return _staffPoints.Select(p => p.GetComponent<Waypoint>());
            
            return null;
        }
    }
    
    /// <summary>
    /// Returns null rather than an empty sequence when no outside points are configured.
    /// </summary>
    public IEnumerable<Waypoint> OutsidePoints
    {
        get
        {
            if (_outsidePoints != null && _outsidePoints.Length > 0)
                return _outsidePoints;

            return null;
        }
    }

    public BuildingBehaviourPresenter Behaviour { get; private set; }

    public Property<bool, IInteractable> IsInteractive => _isInteractive;

    /// <summary>
    /// Must run before any member that reads Controller.
    /// </summary>
    public void Init(IBuildingController controller)
    {
        Controller = controller;

        Controller.Look.ValueChanged += Look_ValueChanged;
        if(_dragAndDropZone != null)
        {
            _dragAndDropZone.OnZoneEnterEvent += HandleOnZoneEnterEvent;
            _dragAndDropZone.OnZoneStayEvent += HandleOnZoneStayEvent;
        }

        // Falls back to a GameZone found among the children when none is assigned in the
        // inspector.
        if (!_gameZone)
        {
            _gameZone = GetComponentInChildren<GameZone>();
        }

        // Alerts are built now for a bought building; otherwise they wait until IsBought turns
        // true.
        if (IsBuidingBought)
        {
            InitAlerts();
        }
        else
        {
            Controller.IsBought.ValueChanged += Controller_IsBought_ValueChanged;
        }

        // Bound before InitStaff because InitStaff reads the point-to-workplace links this
        // rebuilds.
        Controller.Level.Bind(LinkStanbyPointsAndWorkplaces);
        Controller.Staff.CollectionChanged += Staff_CollectionChanged;
        InitStaff();
        NotificationCenter.Instance.AddObserver(HandleHumanDraggedNotification, "HumanWasDraggedNotification");
        Behaviour = GetComponentInChildren<BuildingBehaviourPresenter>();
        if (Behaviour != null)
        {
            Behaviour.Init(Controller.Behaviour);
        }
        else
        {
            // The warning is skipped when the controller supplies a default behaviour.
            if (!Controller.HasDefaultBehavior)
            {
                Logger.Warning.Log(this.gameObject, "No building Behaviour component for building id = " + Controller.Id);
            }
        }
        // The staff that InitStaff put at their points stand in the building's zone, which hands them their work.
        foreach (IEmployee employee in Staff)
        {
            employee.Human.GetPresenter().BehaviourComponent.GameZoneEnter(_gameZone);
        }
        gameObject.InitPresenters(this);
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;
        IsInteractive.Set(true, true);
        Game.Interaction.Register(this);
        // Uses the inspector's BlinkComponent, then one on this object, and adds one as a last
        // resort, so selection blinking always has a target.
        if (_blinkComponent == null) _blinkComponent = GetComponent<BlinkComponent>();
        if (_blinkComponent == null) _blinkComponent = gameObject.AddComponent<BlinkComponent>();
        Controller.IsSelected.ValueChanged += Controller_IsSelected_ValueChanged;

        if (_buildingItemsComponent != null && Controller != null)
        {
            _buildingItemsComponent.Init(Controller);
        }
        // Applies the current look once; a None look at init leaves the objects as authored, since
        // only Look_ValueChanged handles None.
        switch (Controller.Look.Value)
        {
            case GameConstants.BuildingConstants.BuildingLook.Outside:
                ShowOutsideView();
                break;
            case GameConstants.BuildingConstants.BuildingLook.Inside:
                ShowInsideView();
                break;
        }
    }

    /// <summary>
    /// Outside colliders are on only when the building is seen from outside and is interactive;
    /// inside or none looks keep them off.
    /// </summary>
    void IsInteractive_ValueChanged(bool isInteractive)
    {
        bool buildingOutside = Controller.Look.Value == GameConstants.BuildingConstants.BuildingLook.Outside;
        SetOutsideColliders(buildingOutside && isInteractive);
    }
    
    /// <summary>
    /// Checks only the first CellsCount points, so points beyond the cell count never count as
    /// free; a point is free when it neither holds a human nor is reserved.
    /// </summary>
    public bool HasFreeStaffPoint()
    {
        for (int i = 0; i < Controller.CellsCount.Value; i++)
        {
            StandbyPoint point = _staffPoints[i];
            if (!point.ContainHuman() && !point.IsReserved())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same free test as HasFreeStaffPoint for one slot, without the CellsCount limit.
    /// </summary>
    public bool IsStaffPointFree(int slot)
    {
        StandbyPoint point = _staffPoints[slot];
        if (!point.ContainHuman() && !point.IsReserved())
            return true;
        return false;
    }
    
    /// <summary>
    /// Finds the human's presenter in the pool and scans every staff point for a reservation by it.
    /// </summary>
    public bool IsStaffReserved(IHuman human)
    {
        HumanPresenter humanPresenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.FindPresenter(human);
        for (int i = 0, ii = _staffPoints.Length; i < ii; i++)
        {
            if (_staffPoints[i].IsReserved(humanPresenter))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Needs the Outside look plus either a bought building or one that is unlocked, not locked by
    /// type and not purchasable; e.g. an unbought building whose type can be bought can't be
    /// entered even when unlocked.
    /// </summary>
    public bool CanEnterBuilding()
    {
        return 
            (
                IsBuidingBought || 
                (!Controller.IsLocked.Value && !Controller.IsLockedByType && !Controller.Type.CanBeBought)
            ) && 
            Controller.Look.Value == GameConstants.BuildingConstants.BuildingLook.Outside;
    }

    /// <summary>
    /// Plays the purchase particle and sound at the top view point and posts a spend-money
    /// animation for UpgradePrice.
    /// </summary>
    public void PlayPurchaseAnimation()
    {
        Vector3 pos = _topViewPoint.position;
        string particleName = Size == GameConstants.BuildingConstants.BuildingSize.Small ? 
            "PF_BuyBuilding" : 
            "PF_BuyBuilding";
        GameParticles.PlayParticleAnimation(particleName, pos, onComplete: null);
        MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Buy_Building", false);
        SendMoneyAnimationNotification(UpgradePrice);
    }

    /// <summary>
    /// Outside, the particle follows the size, with any size other than Small or Medium getting the
    /// largest effect; inside, only a sound plays. The money notification is sent in both cases.
    /// </summary>
    public void PlayUpgradeAnimation(int price)
    {
        if (Controller.Look.Value == GameConstants.BuildingConstants.BuildingLook.Outside)
        {
            Vector3 pos = _topViewPoint.position;
            string particleName = "";
            if (Size == GameConstants.BuildingConstants.BuildingSize.Small)
            {
                particleName = "PF_UpgradeBuilding_Small";
            }
            else if (Size == GameConstants.BuildingConstants.BuildingSize.Medium)
            {
                particleName = "PF_UpgradeBuilding_Middle";
            }
            else
            {
                particleName = "PF_UpgradeBuilding_Huge";
            }
            GameParticles.PlayParticleAnimation(particleName, pos, onComplete: null);
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Upgrade_Building_Street", false);
        }
        else
        {
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Upgrade_In_House", false);
        }
        
        SendMoneyAnimationNotification(price);
    }

    /// <summary>
    /// Posts ProcessResultAnimationNotification with the animation type, amount and building centre
    /// in a Hashtable; listeners read these keys by name.
    /// </summary>
    void SendMoneyAnimationNotification(int totalPrice)
    {
        Hashtable paramHash = new Hashtable();
        paramHash.Add("animationType", eProcessResultAnimationType.SpendMoney);
        paramHash.Add("value", totalPrice);
        Vector3 position = _centerViewPoint.position;
        paramHash.Add("position", position);
        Notification notification = new Notification(this, paramHash);
        NotificationCenter.Instance.PostNotification("ProcessResultAnimationNotification", notification);
    }
    
    /// <summary>
    /// Rebuilds the links from scratch for points 0 to Level-1, pairing point i with working-place
    /// group i; e.g. Level 2 links points 0 and 1 only.
    /// </summary>
    private void LinkStanbyPointsAndWorkplaces()
    {
        _standbyPointsLinks.Clear();
        for (int i = 0; i < Controller.Level.Value; i++)
        {
            StandbyPoint point = _staffPoints[i];
            _standbyPointsLinks[point] = Controller.Behaviour.GetWorkingPlacesByGroup(i).ToList();
        }
    }

    /// <summary>
    /// Disposes the alerts controller at once when it can't show alerts; otherwise hands it to the
    /// sprites presenter, and alert clicks open the inside view.
    /// </summary>
    private void InitAlerts()
    {
        var alertsController = new BuildingAlertsController(Controller.Type.Type, Controller.Behaviour.AlertProviders);
        if (!alertsController.CanShowAlerts)
        {
            alertsController.Dispose();
        }
        else
        {
            _alertsPresenter = BuildingAlertsSpritesPresenter.GetOrCreateAlerts(this);
            if (_alertsPresenter != null)
            {
                _alertsPresenter.Init(alertsController);
                _alertsPresenter.OnAlertClick += OnAlertClick;
            }
        }
    }

    private void OnAlertClick(AlertType obj)
    {
        Game.Controller.ShowInsideView(Controller);
    }

    /// <summary>
    /// Alerts are active only in the Outside look; Inside and None both turn them off.
    /// </summary>
    void Look_ValueChanged(GameConstants.BuildingConstants.BuildingLook look)
    {
        var isAlertsOutside = false;
        switch (look)
        {
            case GameConstants.BuildingConstants.BuildingLook.Inside:
                ShowInsideView();
                break;
            case GameConstants.BuildingConstants.BuildingLook.Outside:
                ShowOutsideView();
                isAlertsOutside = true;
                break;
            case GameConstants.BuildingConstants.BuildingLook.None:
                HideAllView();
                break;
        }

        UpdateStaffInteraction(look);

        if (_alertsPresenter != null)
        {
            _alertsPresenter.Сontroller.Active = isAlertsOutside;
        }
    }

    void PlaySelectionEffect()
    {
        IAudioManager audioManager = MonoSingleton<ViewController>.Instance.AudioManager;
        // Plays only the first OnSelect clip, and nothing when the audio settings are missing or
        // empty.
        if(Controller.Type.audioSettings != null && Controller.Type.audioSettings.OnSelect.Count > 0)
            audioManager.SoundChannel.Play(Controller.Type.audioSettings.OnSelect.FirstOrDefault());
    }
    
    /// <summary>
    /// Staff-post employees become draggable and interactive unless the look is None or the game
    /// isn't interactive; humans being dragged are skipped so their drag state isn't changed
    /// mid-drag.
    /// </summary>
    void UpdateStaffInteraction(GameConstants.BuildingConstants.BuildingLook look)
    {
        List<IEmployee> humans = Staff.ToList();
        if (humans.Count > 0)
        {
            foreach (IEmployee employee in humans)
            {
                string humanId = employee.Human.Id;
                if (employee.Human.Post.Value == HumanCharacteristic.Post.Staff)
                {
                    bool isInteractive = look != GameConstants.BuildingConstants.BuildingLook.None && Game.Controller.IsInteractive.Value;
                    HumanPresenter presenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.GetActiveHumanForID(humanId);
                    if (presenter != null && !presenter.IsDragging.Value)
                    {
                        presenter.DragController.IsInteractive.Set(isInteractive, false);
                        presenter.SetDraggable(isInteractive);
                        presenter.IsInteractive.Set(isInteractive, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only on Replace actions, as when a slot's occupant changes. Each old employee is
    /// released from its points and sent outside; each new one is placed at once if its slot is
    /// already reserved for it, otherwise it is reserved and walked there. Null entries, which are
    /// empty slots, are skipped.
    /// </summary>
    void Staff_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Replace)
        {
            foreach (IEmployee employee in e.OldItems)
            {
                if(employee != null)
                {
                    HumanPresenter old = employee.Human.GetPresenter();
                    RemoveStaff(old);
                    if (_nearestOutsideWaypoint != null)
                    {
                        _nearestOutsideWaypoint.SendStaffOutside(old);
                    }
                }
            }

            foreach (IEmployee employee in e.NewItems)
            {
                if(employee != null)
                {
                    // The employee's index in Controller.Staff is its staff-point slot.
                    int index = Controller.Staff.IndexOf(employee);
                    HumanPresenter human = employee.Human.GetPresenter();
                    if (IsPointReservedForStaff(human, index))
                    {
                        AddStaff(human);
                    }
                    else
                    {
                        SendStaffToBuilding(human, index);
                    }
                }
            }
        }
    }

    void Controller_IsBought_ValueChanged(bool isBought)
    {
        if (isBought)
        {
            InitAlerts();
        }
    }

    /// <summary>
    /// Unsubscribes everything Init attached; the null check covers a presenter destroyed before
    /// Init ran. The alerts sprite object is destroyed separately.
    /// </summary>
    void OnDestroy()
    {
        if (Controller != null)
        {
            Controller.Look.ValueChanged -= Look_ValueChanged;
            Controller.IsBought.ValueChanged -= Controller_IsBought_ValueChanged;
            Controller.Staff.CollectionChanged -= Staff_CollectionChanged;
            Controller.IsSelected.ValueChanged -= Controller_IsSelected_ValueChanged;
            Controller.Level.Detach(LinkStanbyPointsAndWorkplaces);
            NotificationCenter.Instance.RemoveObserver(HandleHumanDraggedNotification, "HumanWasDraggedNotification");
            if (_dragAndDropZone != null)
            {
                _dragAndDropZone.OnZoneEnterEvent -= HandleOnZoneEnterEvent;
                _dragAndDropZone.OnZoneStayEvent -= HandleOnZoneStayEvent;
            }
        }

        if (_alertsPresenter != null && _alertsPresenter.gameObject != null)
        {
            Object.Destroy(_alertsPresenter.gameObject);
        }
    }

    /// <summary>
    /// Selecting plays the select sound and starts blinking; deselecting stops the blinking.
    /// </summary>
    void Controller_IsSelected_ValueChanged(bool selected)
    {
        if (selected)
        {
            PlaySelectionEffect();
            _blinkComponent.StartBlinking();
        }
        else
        {
            _blinkComponent.StopBlinking();
        }
    }
    
    /// <summary>
    /// Hides emotions at once (zero duration) for staff-post employees that have an active
    /// presenter; runs when the outside view is shown.
    /// </summary>
    void HideStaffEmojies()
    {
        List<IEmployee> humans = Staff.ToList();
        if (humans.Count > 0)
        {
            foreach (IEmployee employee in humans)
            {
                string humanId = employee.Human.Id;
                if (employee.Human.Post.Value == HumanCharacteristic.Post.Staff)
                {
                    HumanPresenter presenter = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.GetActiveHumanForID(humanId);
                    if(presenter != null)
                    {
                        HumanEmotionComponent com = presenter.GetComponent<HumanEmotionComponent>();
                        com.HideEmotion(0f);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Records when a drag entered the zone; HandleOnZoneStayEvent measures the hover time from
    /// here.
    /// </summary>
    void HandleOnZoneEnterEvent(DragObjectController dObj)
    {
        _timeDragZoneEnter = Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// For a bought building not already inside, a drag held over the zone for more than 0.75 s
    /// opens the inside view once. E.g. entering at t=10.0 and still staying at t=10.8 opens it;
    /// the flag resets while the look is Inside or the hover is still short.
    /// </summary>
    void HandleOnZoneStayEvent(DragObjectController dObj)
    {
        if(!Controller.IsBought.Value)
            return;
        
        if(Controller.Look.Value != GameConstants.BuildingConstants.BuildingLook.Inside && (Time.realtimeSinceStartup - _timeDragZoneEnter) > 0.75f)
        {
            if (IsFocusOnZoneStayEvent(dObj) && !_focusCalled)
            {
                Game.Controller.ShowInsideView(Controller);
                _focusCalled = true;
            }
        }
        else
        {
            _focusCalled = false;
        }
    }
    
    /// <summary>
    /// Dragging the owner human never opens the inside view; any other object, including one with
    /// no owner, does.
    /// </summary>
    bool IsFocusOnZoneStayEvent(DragObjectController dObj)
    {
        MonoBehaviour dragObjectOwner = dObj.ObjectOwner;
        if(dragObjectOwner != null)
        {
            HumanPresenter humanPresenter = dragObjectOwner.GetComponent<HumanPresenter>();
            if (humanPresenter != null && humanPresenter.Controller.Post.Value == HumanCharacteristic.Post.Owner)
            {
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Outside and inside both keep _noneView active and swap the other two sets; item components
    /// are enabled only inside.
    /// </summary>
    void ShowOutsideView()
    {
        HideStaffEmojies();
        SetVisibleObjects(_noneView, true);
        SetVisibleObjects(_outsideView, true);
        SetVisibleObjects(_insideView, false);
        SetOutsideColliders(true);
        if (_buildingItemsComponent != null)
        {
            _buildingItemsComponent.SetEnabled(false);
        }
    }

    void ShowInsideView()
    {
        SetVisibleObjects(_noneView, true);
        SetVisibleObjects(_insideView, true);
        SetVisibleObjects(_outsideView, false);
        SetOutsideColliders(false);
        if (_buildingItemsComponent != null)
        {
            _buildingItemsComponent.SetEnabled(true);
        }
    }

    void HideAllView()
    {
        SetVisibleObjects(_insideView, false);
        SetVisibleObjects(_outsideView, false);
        SetVisibleObjects(_noneView, false);
        SetOutsideColliders(false);
    }

    void SetOutsideColliders(bool state)
    {
        for (int i = 0; i < _outsideColliders.Length; i++)
        {
            _outsideColliders[i].enabled = state;
        }
    }

    /// <summary>
    /// A null array is ignored; null entries are logged with their index and skipped so the rest
    /// still update.
    /// </summary>
    void SetVisibleObjects(GameObject[] objects, bool isVisible)
    {
        if (objects == null)
            return;

        for (int i = 0; i < objects.Length; i++)
        {
            GameObject obj = objects[i];
            if (!obj)
            {
                Debug.LogError("Set correct object reference in objects collection at index " + i, this);
                continue;
            }

            obj.SetActive(isVisible);
        }
    }
    
    /// <summary>
    /// With a slot, uses that exact point; without one, the first empty, unreserved point. The
    /// point is reserved, the human is routed to it, and a WaypointEndedNotification observer
    /// completes the hire on arrival. Nothing happens if no point is found.
    /// </summary>
    void SendStaffToBuilding(HumanPresenter newStaff, int? slot = null)
    {
        StandbyPoint point;
        if (slot != null)
        {
            point = _staffPoints[(int) slot];
        }
        else
        {
            point = GetUnreservedPoint();
        }

        if (point != null)
        {
            point.ReserveForHuman(newStaff);
            Waypoint waypoint = point.GetComponent<Waypoint>();
            newStaff.Waypoint.Set(waypoint.WaypointController, true);
            newStaff.InnerNotificationManager.AddObserver(HandleWaypointEndedNotification, "WaypointEndedNotification");
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Click", false);
        }
    }

    /// <summary>
    /// On arrival, the employee is added and placed only if a point is still reserved for this
    /// human; the observer is removed either way so it fires once per trip.
    /// </summary>
    private void HandleWaypointEndedNotification(Notification e)
    {
        HumanPresenter presenter = ((MonoBehaviour) e.Sender).GetComponent<HumanPresenter>();
        if (presenter != null)
        {
            StandbyPoint point = GetReservedPoint(presenter);
            if (point != null)
            {
                IEmployee employee = Game.Controller.User.Employees.GetEmployee(presenter.Controller.Id);
                Controller.AddEmployee(employee);
                AddStaff(employee.Human.GetPresenter());
            }

            presenter.InnerNotificationManager.RemoveObserver(HandleWaypointEndedNotification, "WaypointEndedNotification");
        }
    }

    /// <summary>
    /// Returns early when the drop target is another building or this building is unbought. An
    /// employee already here is removed and, if a target exists, added to it. Otherwise, a drop on
    /// this building with a free point moves a non-owner employee out of whichever city building
    /// held it and into this one.
    /// </summary>
    void HandleHumanDraggedNotification(Notification notification)
    {
        HumanPresenter human = (HumanPresenter) notification.Data["DraggedHumanKey"];
        BuildingPresenter building = notification.Data["DraggedHumanReceivingAreaKey"] as BuildingPresenter;

        if (building && building != this || !Controller.IsBought.Value)
            return;
        
        if (building && !building.Controller.IsBought.Value)
            return;

        if (human == null)
            return;

        // With no target under the drop, the camera's focused building becomes the target.
        if (Game.Controller.Camera.FocusedBuilding != null && building == null)
        {
            building = Game.Controller.Camera.FocusedBuilding;
        }
        
        IEmployee employee = Game.Controller.User.Employees.GetEmployee(human.Id);
        if (Controller.ContainsEmployee(employee))
        {
            Controller.RemoveEmployee(employee);
            if(building)
                building.Controller.AddEmployee(employee);
            return;
        }
        
        if (building == this && !Controller.ContainsEmployee(employee) 
            && HasFreeStaffPoint() 
            && human.Controller.Post.Value != HumanCharacteristic.Post.Owner)
        {
            // Only the first building holding the employee is cleared before it joins this one.
            foreach(IBuildingController building_ in Game.Controller.City.Buildings)
            {
                if (building_.ContainsEmployee(employee))
                {
                    building_.RemoveEmployee(employee);
                    break;
                }
            }
            
            Controller.AddEmployee(employee);
        }
    }

    /// <summary>
    /// Returns the first point holding this human, or null.
    /// </summary>
    StandbyPoint GetPointContainedStaff(HumanPresenter staff)
    {
        StandbyPoint result = null;
        foreach (StandbyPoint point in _staffPoints)
        {
            if (point.ContainHuman(staff))
            {
                result = point;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// First point that neither holds a human nor is reserved, or null; it scans every point
    /// regardless of CellsCount.
    /// </summary>
    StandbyPoint GetUnreservedPoint()
    {
        StandbyPoint result = null;
        foreach (StandbyPoint point in _staffPoints)
        {
            if (!point.ContainHuman() && !point.IsReserved())
            {
                result = point;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// First point reserved for this human, or null, including for a null human.
    /// </summary>
    StandbyPoint GetReservedPoint(HumanPresenter staff)
    {
        if (staff == null)
            return null;
        
        StandbyPoint result = null;
        foreach (StandbyPoint point in _staffPoints)
        {
            if (point.IsReserved(staff))
            {
                result = point;
                break;
            }
        }

        return result;
    }
    
    bool IsPointReservedForStaff(HumanPresenter staff, int slot)
    {
        return _staffPoints[slot].IsReserved(staff);
    }
    
    /// <summary>
    /// Restores the controller's staff at startup: entry i goes to point i, is attached to each
    /// working place linked to that point with its position snapped to the point, and the point
    /// records the human. Null entries are empty slots.
    /// </summary>
    void InitStaff()
    {
        for (int i = 0; i < Controller.Staff.Count; i++)
        {
            IEmployee employee = Controller.Staff[i];
            if (employee != null)
            {
                HumanPresenter human = employee.Human.GetPresenter();
                StandbyPoint slot = _staffPoints[i];
                List<IWorkingPlace> workingPlaces = _standbyPointsLinks[slot];
                foreach (IWorkingPlace workingPlace in workingPlaces)
                {
                    AddStaff(slot, human, workingPlace, true);
                }

                slot.SetHuman(human);
            }
        }
    }

    /// <summary>
    /// Prefers the point reserved for this human, otherwise the first empty point that can be
    /// reserved for it. The human is attached to that point's working places without moving it;
    /// nothing happens when no point fits.
    /// </summary>
    void AddStaff(HumanPresenter human)
    {
        StandbyPoint point = GetReservedPoint(human);
        if (point != null)
        {
            List<IWorkingPlace> workingPlaces = _standbyPointsLinks[point];
            foreach (IWorkingPlace workingPlace in workingPlaces)
            {
                AddStaff(point, human, workingPlace);
            }

            point.SetHuman(human);
        }
        else
        {
            foreach (StandbyPoint slot in _staffPoints)
            {
                if (!slot.ContainHuman() && slot.CanBeReserved(human))
                {
                    List<IWorkingPlace> workingPlaces = _standbyPointsLinks[slot];
                    foreach (IWorkingPlace workingPlace in workingPlaces)
                    {
                        AddStaff(slot, human, workingPlace);
                    }

                    slot.SetHuman(human);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Looks the employee up among the user's employees for purchasable building types and among
    /// city employees otherwise, and throws if it isn't found. resetPosition snaps the human to the
    /// point and is used only by InitStaff.
    /// </summary>
    void AddStaff(StandbyPoint point, HumanPresenter staff, IWorkingPlace place, bool resetPosition = false)
    {
        IEmployee employee = Controller.Type.CanBeBought ? 
            Game.Controller.User.Employees.GetEmployee(staff.Controller) :
            Game.Controller.User.Employees.GetCityEmployee(staff.Controller);
        if (employee == null)
            throw new InvalidOperationException("Cannot add staff that is not employee, human ID = " + staff.Id);
        Game.Controller.User.Employees.AttachStaff(employee, place);
        if (resetPosition)
        {
            staff.Controller.Position.Set(point.transform.position, false);
        }
    }

    /// <summary>
    /// Clears every reservation the human holds and stops at the first point it occupied. If it
    /// left a point, or its current waypoint belonged to a cleared reservation, it is rerouted to
    /// the nearest waypoint, or to none. Staff detachment runs only if something changed.
    /// </summary>
    void RemoveStaff(HumanPresenter staff)
    {
        bool changed = false;
        bool removedSelectedWaypoint = false;
        for (int i = 0; i < _staffPoints.Length; i++)
        {
            StandbyPoint point = _staffPoints[i];
            if (point.DeleteReserve(staff))
            {
                staff.InnerNotificationManager.RemoveObserver(HandleWaypointEndedNotification, "WaypointEndedNotification");
                changed = true;
                if (staff.Waypoint.Value == point.GetComponent<Waypoint>().WaypointController)
                    removedSelectedWaypoint = true;
            }

            if (point.RemoveHuman(staff))
            {
                changed = true;
                removedSelectedWaypoint = true;
                break;
            }
        }

        if (!changed)
            return;

        if (removedSelectedWaypoint)
        {
            Waypoint waypoint = Game.Controller.RouteBalancer.GetNearestWaypoint(staff);
            if (waypoint != null)
            {
                staff.Waypoint.Set(waypoint.WaypointController, true);
            }
            else
            {
                staff.Waypoint.Set(null, true);
            }
        }

        IEmployee employee = Game.Controller.User.Employees.GetEmployee(staff.Controller);
        if (employee != null)
        {
            Game.Controller.User.Employees.DetachStaff(employee);
        }
    }
}
