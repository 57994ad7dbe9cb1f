/*
 * Scene view of one planter. It turns controller events, selection changes, touch gestures and
 * drag-and-drop drops into visuals: the plant model, an outline, one floating action button,
 * watering bonus sprites and the grow-process window. Create instantiates the prefab. Awake and
 * OnEnable run inside Instantiate, before Init, so they must not touch Controller. Init then wires
 * the controller, and Start spawns the plant view and deselects. Player actions go back to the
 * controller (Plant, WateringStart, Harvest, Select, RemoveCurrentPlant). Its events come back
 * through Controller_EventsHandler, which refreshes the buttons with UpdateWidgetsState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InputSystem;
using PlantsModels;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;
using Core.Messaging;

[RequireComponent(typeof(Outline))]
public class PlanterPresenter : MonoBehaviour, IHasIdentifier, IRemovableObject, IInteractable
{
    /// <summary>
    /// Candidate spots for the plant model; the first one whose GameObject is active decides where
    /// the plant sits.
    /// </summary>
    [SerializeField] List<Transform> _holes = new List<Transform>();
    /// <summary>
    /// View of the planted plant. It is null while the planter is empty, and
    /// PutPlantStrainToPlanter uses that to avoid creating a second view.
    /// </summary>
    [SerializeField] PlantPresenter _currentPlant = null;
    [SerializeField] GameObject _wateringButtonPrefab = null;
    [SerializeField] GameObject _harvestButtonPrefab = null;
    [SerializeField] GameObject _plantButtonPrefab = null;
    [SerializeField] ParticleSystem _wateringParticleAnimation = null;

    /// <summary>
    /// Holds the plant, watering and harvest buttons so SetButtonState can hide every one except
    /// the chosen button.
    /// </summary>
    private readonly List<DynamicButton> _buttons = new List<DynamicButton>();
    private PlantGrowProcessWindowController _plantGrowProcessWindowController;
    private WateringBonusSpritesController _bonusWindowController = null;
    private Outline _outline;
    private Collider _collider;
    /// <summary>
    /// Gate for every widget: while false, UpdateWidgetsState hides all buttons regardless of plant
    /// or selection state.
    /// </summary>
    private bool _active;
    private DynamicButton _harvestButton;
    private DynamicButton _plantButton;
    private DynamicButton _wateringButton;
    private DragAndDropZone _dragAndDropZone;
    private DragObjectController _dragObject;
    /// <summary>
    /// Taken from PlanterAlertButtonPlace.AlertButtonPlace in Start. UpdateButtonPosition falls
    /// back to that component's own transform if it is still null.
    /// </summary>
    private Transform _planterAlertButtonPlace;
    readonly Property<bool, IInteractable> _isInteractive;

    public PlanterPresenter()
    {
        // Built in the constructor because a field initializer cannot pass this in C#.
        _isInteractive = new Property<bool, IInteractable>(this);
    }

    public IPlanterController Controller
    {
        get; private set;
    }

    public PlanterPlaceInfo PlanterPlaceInfo
    {
        get;
        private set;
    }

    public PlantPresenter CurrentPlant
    {
        get
        {
            return _currentPlant;
        }
    }

    /// <summary>
    /// Reads through Controller, so it is only valid after Init.
    /// </summary>
    public string Id => Controller.Id;

    public Property<bool, IInteractable> IsInteractive => _isInteractive;

    public static PlanterPresenter Create(IPlanterController controller, GameObject prefab, PlanterPlaceInfo placeInfo)
    {
        // Instantiate runs this prefab's Awake and OnEnable immediately, before Init below assigns
        // the controller.
        GameObject go = Instantiate(prefab);
        // worldPositionStays false keeps the prefab's local pose, so it ends up relative to the
        // place's anchor.
        go.transform.SetParent(placeInfo.PlanterPosition, false);
        PlanterPresenter presenter = go.GetComponent<PlanterPresenter>();
        presenter.Init(controller, placeInfo);
        return presenter;
    }

    /// <summary>
    /// Subscribes to controller events and selection, builds the grow-window controller for this
    /// planter, and registers the presenter for interaction. It must be called before Start, which
    /// uses Controller.
    /// </summary>
    public void Init(IPlanterController controller, PlanterPlaceInfo placeInfo)
    {
        Controller = controller;
        Controller.PlanterEvent += Controller_EventsHandler;
        Controller.IsSelected.ValueChanged += Controller_IsSelected_ValueChanged;
        Controller.IsSelected.SChanged += Controller_IsSelected_SChanged;

        PlanterPlaceInfo = placeInfo;

        _plantGrowProcessWindowController = new PlantGrowProcessWindowController(WindowsPriority.LowPriority, Controller);

        Controller.HasPlant.ValueChanged += HasPlant_OnValueChanged;

        Game.Interaction.Register(this);
    }

    /// <summary>
    /// Touch input is hooked only while the planter is interactive.
    /// </summary>
    private void IsInteractive_ValueChanged(bool isInteractive)
    {
        if (isInteractive)
        {
            SubscribeOnTouchEvents();
        }
        else
        {
            UnsubscribeOnTouchEvents();
        }
    }

    private void AutoplantingButton_Clicked(bool autoplanting)
    {
        Controller.Autoplanting.Set(autoplanting, true);
    }

    /// <summary>
    /// Dispatches on event type, then refreshes the buttons for every event, including types not
    /// matched here.
    /// </summary>
    void Controller_EventsHandler(IPlanterController planter, PlanterEvent e)
    {
        if (e.Type == PlanterEventType.Planted)
        {
            OnPlantStarted();
        }
        else if (e.Type == PlanterEventType.WateringStarted)
        {
            OnWateringStarted();
        }
        else if (e.Type == PlanterEventType.Harvested)
        {
            OnHarvestSucceed();
        }
        else if (e.Type == PlanterEventType.HarvestFailed)
        {
            OnHarvestFailed();
        }

        UpdateWidgetsState(_active);
    }

    /// <summary>
    /// When the plant disappears, the bonus sprites are hidden and the remove-selection flag is
    /// recomputed.
    /// </summary>
    private void HasPlant_OnValueChanged(bool hasPlant)
    {
        if (!hasPlant)
            _bonusWindowController.SetActive(false);

        UpdateSelectionForRemove();
    }

    private void Awake()
    {
        _dragAndDropZone = GetComponent<DragAndDropZone>();
        // The zone stays off until OnEnable turns it on through SubscribeOnZoneEvents.
        _dragAndDropZone.enabled = false;

        _outline = GetComponent<Outline>();

        _collider = GetComponent<Collider>();

        _dragObject = GetComponent<DragObjectController>();
        _dragObject.ObjectOwner = this;
        // Dragging is off until a plant view exists; PutPlantStrainToPlanter enables it and gives
        // it the plant's avatar.
        _dragObject.enabled = false;

        // Offsets are world-space shifts from the planter used for screen placement: harvest and
        // watering share (0, 4.5, 0), the plant button sits at (0.9, 2.8, 0). Tapping the plant
        // button behaves like tapping the planter.
        _harvestButton = new DynamicButton(transform, _harvestButtonPrefab, OnHarvestButtonClicked, new Vector3(0, 4.5f, 0));
        _plantButton = new DynamicButton(transform, _plantButtonPrefab, OnPlanterTapped, new Vector3(0.9f, 2.8f, 0));
        _wateringButton = new DynamicButton(transform, _wateringButtonPrefab, WaterCurrentPlant, new Vector3(0, 4.5f, 0));

        _buttons.Clear();
        _buttons.Add(_plantButton);
        _buttons.Add(_wateringButton);
        _buttons.Add(_harvestButton);

        _bonusWindowController = new WateringBonusSpritesController(gameObject);
    }

    protected void Start()
    {
        // Looks upward from this object for the PlanterAlertButtonPlace on a parent.
        _planterAlertButtonPlace = GetComponentInParent<PlanterAlertButtonPlace>().AlertButtonPlace;

        // Shows a plant the controller already holds when the view is created; it does nothing for
        // an empty planter.
        PutPlantStrainToPlanter();
        Controller.Select(false);
    }

    void OnEnable()
    {
        _dragAndDropZone.OnZoneEnterEvent += HandleOnZoneEnterEvent;
        _dragAndDropZone.OnZoneExitEvent += HandleOnZoneExitEvent;
        _dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandleObjectEvent;
        // Zone and drag handlers are attached here and detached in OnDisable, so they only fire
        // while the object is enabled.
        _dragObject.IsDragging.ValueChanged += DragObjectController_IsDraggingChanged;

        // The handler is attached before the Set so that, if the Set raises ValueChanged,
        // IsInteractive_ValueChanged runs and hooks touch input.
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;
        IsInteractive.Set(true, true);

        SubscribeOnZoneEvents();
    }

    void OnDisable()
    {
        _dragAndDropZone.OnZoneEnterEvent -= HandleOnZoneEnterEvent;
        _dragAndDropZone.OnZoneExitEvent -= HandleOnZoneExitEvent;
        _dragAndDropZone.OnZoneHandledObjectEvent -= HandleOnZoneHandleObjectEvent;
        _dragObject.IsDragging.ValueChanged -= DragObjectController_IsDraggingChanged;

        // The handler is detached before the Set, so touch input is removed explicitly by the call
        // that follows.
        IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
        IsInteractive.Set(false, false);
        UnsubscribeOnTouchEvents();

        UnsubscribeOnZoneEvents();
    }

    void OnDestroy()
    {
        IsInteractive.Set(false, false);
    }

    /// <summary>
    /// Choice of button: an empty planter shows the plant button when unselected and nothing when
    /// selected. An active watering period shows the watering button, a harvestable plant the
    /// harvest button, and otherwise nothing is shown. The grow window opens only when state is
    /// true, the planter is selected and the plant is still growing. It closes when the planter is
    /// selected and either has no plant or has finished growing.
    /// </summary>
    void UpdateWidgetsState(bool state)
    {
        if (!_active)
        {
            SetButtonState(null, false);
            return;
        }

        if (state && Controller.IsSelected.Value && Controller.CurrentPlant != null && !Controller.CurrentPlant.GrowController.GrowCompleted.Value) 
        {
            ShowPlantGrowProcessWindow();
        } 
        else if (Controller.IsSelected.Value && (Controller.CurrentPlant == null || Controller.CurrentPlant.GrowController.GrowCompleted.Value)) 
        {
            HidePlantGrowProcessWindow();
        }

        if (Controller.CurrentPlant == null)
        {
            if (!Controller.IsSelected.Value)
                SetButtonState(_plantButton, true);
            else
                SetButtonState(null, true);
        } 
        else if (Controller.CurrentPlant.WateringPeriodActive.Value) 
        {
            SetButtonState(_wateringButton, true);
        } 
        else if (Controller.CanHarvest()) 
        {
            SetButtonState(_harvestButton, true);
        } 
        else
        {
            SetButtonState(null, false);
        }
    }

    /// <summary>
    /// Hides every listed button except the given one, so passing null hides all of them; only a
    /// non-null button is then shown or hidden by state.
    /// </summary>
    void SetButtonState(DynamicButton button, bool state)
    {
        for (int i = 0; i < _buttons.Count; ++i)
            if (button != _buttons[i])
                _buttons[i].SetVisible(false);

        if (button != null)
        {
            if(state)
                UpdateButtonPosition(button.RectTransform);
            
            button.SetVisible(state);
        }
            
    }

    /// <summary>
    /// Places the button at the alert anchor's world position, projected through Camera.main onto
    /// the main canvas.
    /// </summary>
    void UpdateButtonPosition(RectTransform target)
    {
        if (target != null)
        {
            if (_planterAlertButtonPlace == null)
                _planterAlertButtonPlace = GetComponentInParent<PlanterAlertButtonPlace>().transform;

            if (_planterAlertButtonPlace != null)
                target.SetWorldPosition(_planterAlertButtonPlace.position, Camera.main, CanvasFinder.GetMainCanvas());
        }
    }

    void OnApplicationPause(bool state)
    {
        // state is false when the application resumes, which reactivates the widgets.
        if (!state)
        {
            SetActive(true);
        }
    }

    /// <summary>
    /// Controller.WateringEnd is called later, from the coroutine started by PlayWateringAnimation.
    /// </summary>
    void OnWateringStarted()
    {
        PlayWateringAnimation();
        ViewController.Instance.AudioManager.SoundChannel.Play("Water");
    }

    /// <summary>
    /// Tears down the plant view and its drag avatar, hides the bonus sprites, and clears the
    /// remove-selection.
    /// </summary>
    void OnHarvestSucceed()
    {
        if (Controller.IsSelected.Value)
            HidePlantGrowProcessWindow();

        if (_currentPlant != null)
            Destroy(_currentPlant.gameObject);

        _currentPlant = null;
        _dragObject.SetAvatarOwner(null);
        _dragObject.enabled = false;
        _bonusWindowController.SetActive(false);
        SetSelectedForRemove(false);
    }

    void OnHarvestFailed()
    {
        if (_active)
        {
            _harvestButton.Show();

            Canvas mainCanvas = CanvasFinder.GetMainCanvas();
            AlertPresenter[] alerts = mainCanvas.transform.GetComponentsInChildren<AlertPresenter>();
            // If any alert is already open under the main canvas, no second one is stacked; the
            // harvest button is still shown.
            if (alerts != null && alerts.Length > 0)
                return;

            var alertWindow = new AlertWindowController(WindowsPool.Instance);
            BaseWindowController collectionWindow = WindowsPool.Instance.GetWindowControllerByType(WindowType.CollectionWindow);
            // The alert sits one sibling below the collection window when it exists, otherwise at
            // the HUD sibling index plus 3.
            int siblingIndex = collectionWindow != null ? collectionWindow.CurrentSiblingIndex - 1 : Game.Controller.HUDSiblinIndex + 3;
            alertWindow.ShowAlert("Warning", "The storage is full!", null, null, BaseAlertController.AlertType.BtnOk, siblingIndex);
        }
    }

    /// <summary>
    /// Spawns the view for the new plant, then announces its strain both through the notification
    /// center, under "StrainKey", and on the global message bus, by strain name.
    /// </summary>
    void OnPlantStarted()
    {
        PutPlantStrainToPlanter();

        var strain = this.Controller.CurrentPlant.Strain;
        Hashtable notificationData = new Hashtable();
        notificationData.Add("StrainKey", strain);
        Notification notification = new Notification(this, notificationData);
        NotificationCenter.Instance.PostNotification("AddNewPlantStrainNotification", notification);

        ((IMessageBusPoster)Messaging.GlobalMessageBus).Post(this, new StartGrowStrainMessage(strain.StrainName));
    }

    void OnPlantEnded()
    {
        HidePlantGrowProcessWindow();
        _currentPlant = null;
        _dragObject.SetAvatarOwner(null);
        _dragObject.enabled = false;
    }
    
    /// <summary>
    /// Plants only into an empty planter; an occupied planter shows the busy alert and its plant
    /// stays unchanged.
    /// </summary>
    public void AddNewPlantStrain(PlantStrain strain)
    {
        if (this.Controller.CurrentPlant == null)
        {
            Controller.SetCurrentStrain(strain);
            Controller.Plant();
            ShowPlantGrowProcessWindow();
        }
        else
        {
            ShowBusyAlert();
        }
    }

    void ShowBusyAlert()
    {
        var alertWindow = new AlertWindowController(WindowsPool.Instance);
        alertWindow.ShowAlert("Warning", "The planter is busy!", null, -1);
    }

    void PlayWateringAnimation()
    {
        // Unity cannot start a coroutine on an inactive GameObject, so the particles and
        // WateringEnd are skipped when the planter is hidden.
        if (gameObject.activeInHierarchy)
        {
            _wateringParticleAnimation.Play();
            StartCoroutine(WaitWhileParticleAnimationEnd(_wateringParticleAnimation, plant => Controller.WateringEnd(plant)));
        }
    }

    /// <summary>
    /// Deactivating also deselects the planter and hides every button. Activating refreshes the
    /// buttons with state true.
    /// </summary>
    public void SetActive(bool value)
    {
        _active = value;

        if (!_active)
        {
            Controller.Select(false);
            UpdateWidgetsState(false);
        }
        else
        {
            UpdateWidgetsState(value);
        }
    }

    void SubscribeOnTouchEvents()
    {
        // Removing first keeps repeated calls from registering each handler twice, which would run
        // every gesture handler more than once.
        UnsubscribeOnTouchEvents();

        InputManager.Instance.OnSimpleTap += InputManager_OnSimpleTap;
        InputManager.Instance.OnSwipeStart += InputManager_Instance_OnSwipeStart;
        InputManager.Instance.OnPinchStart += InputManager_Instance_OnPinchStart;
    }

    void UnsubscribeOnTouchEvents()
    {
        // Guarded by InputManager.Exists so that teardown does not touch an input manager that no
        // longer exists.
        if (InputManager.Exists)
        {
            InputManager.Instance.OnSimpleTap -= InputManager_OnSimpleTap;
            InputManager.Instance.OnSwipeStart -= InputManager_Instance_OnSwipeStart;
            InputManager.Instance.OnPinchStart -= InputManager_Instance_OnPinchStart;
        }
    }
  
    /// <summary>
    /// Idempotent: it returns if the controller has no plant or a view already exists. That lets
    /// both Start and OnPlantStarted call it. For example, with holes [A inactive, B active], the
    /// plant goes to B's local position; with no active hole it goes to the origin. It is scaled to
    /// 1.1.
    /// </summary>
    void PutPlantStrainToPlanter()
    {
        var currentPlant = Controller.CurrentPlant;
        if (currentPlant == null || _currentPlant != null)
            return;

        var plant = PlantPresenter.Create(currentPlant);
        plant.transform.SetParent(base.transform, false);

        Vector3 position = Vector3.zero;
        for (int i = 0; i < _holes.Count; ++i)
        {
            if (_holes[i].gameObject.activeSelf)
            {
                position = _holes[i].localPosition;
                break;
            }
        }

        plant.transform.localPosition = position;
        plant.transform.localRotation = Quaternion.identity;
        plant.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        _currentPlant = plant;
        Begin();

        _dragObject.enabled = true;
        _dragObject.SetAvatarOwner(_currentPlant.GetAvatarComponent());
    }

    /// <summary>
    /// Clears old bonus sprites before binding, so the sprites track only the new plant's
    /// waterings.
    /// </summary>
    void Begin()
    {
        _bonusWindowController.Clean();
        var currentPlantController = CurrentPlant != null ? CurrentPlant.Controller : null;
        currentPlantController?.WateringsCount.Bind(OnPlantWateringCountChanged);
    }

    /// <summary>
    /// Detaches the watering counter only once growth has completed; while growing, the binding is
    /// left in place.
    /// </summary>
    void End()
    {
        var currentPlantController = CurrentPlant != null ? CurrentPlant.Controller : null;
        if (currentPlantController != null && currentPlantController.GrowController.GrowCompleted.Value)
        {
            currentPlantController.WateringsCount.Detach(OnPlantWateringCountChanged);
            _bonusWindowController.Clean();
        }
    }

    /// <summary>
    /// Adds sprites until their count matches. For example, count 3 with 1 shown adds 2. Sprites
    /// are never removed here, and count 0 changes nothing.
    /// </summary>
    void OnPlantWateringCountChanged(int count)
    {
        if (count > 0)
        {
            _bonusWindowController.SetActive(true);
            while (_bonusWindowController.CurrentBonusCount < count)
            {
                _bonusWindowController.AddBonus();
            }
        }
    }

    void OnHarvestButtonClicked()
    {
        Controller.Harvest();
    }

    void WaterCurrentPlant()
    {
        Controller.WateringStart();
    }

    void SubscribeOnZoneEvents()
    {
        if (_dragAndDropZone)
        {
            _dragAndDropZone.enabled = true;
        }
    }

    void UnsubscribeOnZoneEvents()
    {
        if (_dragAndDropZone)
        {
            _dragAndDropZone.enabled = false;
        }
    }

    void HandleOnZoneEnterEvent(DragObjectController obj)
    {
        _outline.Active = true;
    }

    void HandleOnZoneExitEvent(DragObjectController obj)
    {
        // Leaving the zone keeps the outline if the planter is selected, so the selection
        // highlight survives.
        if (!Controller.IsSelected.Value)
            _outline.Active = false;
    }

    /// <summary>
    /// Only dragged objects whose owner carries a plant strain are accepted. The drop plants the
    /// strain, or shows the busy alert, and then selects the planter as a tap would.
    /// </summary>
    void HandleOnZoneHandleObjectEvent(DragObjectController obj)
    {
        var strainOwner = obj.ObjectOwner as IPlantStrainOwner;
        if (strainOwner != null)
        {
            AddNewPlantStrain(strainOwner.PlantStrain);
            OnPlanterTapped();
        }
    }

    /// <summary>
    /// A tap on this planter selects it; a tap anywhere else deselects it if it was selected.
    /// </summary>
    void InputManager_OnSimpleTap(Gesture gesture)
    {
        if (!ShouldCheckGesture(gesture))
            return;

        if (_collider.enabled == false)
            return;

        var target = gesture.Target;
        if (target != null && target.Equals(gameObject))
        {
            OnPlanterTapped();
        }
        else if (Controller.IsSelected.Value)
        {
            Controller.Select(false);
        }
    }

    void InputManager_Instance_OnSwipeStart(Gesture gesture)
    {
        if (!ShouldCheckGesture(gesture))
            return;

        if (_collider.enabled == false)
            return;

        var target = gesture.Target;
        // Deselects unless the swipe starts on this planter itself.
        if (target == null || (target != null && !target.Equals(gameObject)))
            Controller.Select(false);
    }

    void InputManager_Instance_OnPinchStart(Gesture gesture)
    {
        if (!ShouldCheckGesture(gesture))
            return;

        if (_collider.enabled == false)
            return;

        // A pinch always deselects.
        Controller.Select(false);
    }

    /// <summary>
    /// Filters gestures: none are handled while the object is inactive. A touch on UI is swallowed,
    /// and it deselects the planter unless the product select window is open.
    /// </summary>
    bool ShouldCheckGesture(Gesture gesture)
    {
        if (gameObject == null)
            return false;

        if (!gameObject.activeInHierarchy)
            return false;

        if (gesture.UITouch)
        {
            if (!WindowsPool.Instance.ContainsActiveWidnow(WindowType.ProductSelectWindow))
                Controller.Select(false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The grow window is shown while the plant is still unharvestable and hidden otherwise,
    /// including for an empty planter. The select sound plays only on the unselected-to-selected
    /// change. The notification carries the strain, which is null when empty, and the planter's
    /// buffs.
    /// </summary>
    void OnPlanterTapped()
    {
        if (_currentPlant != null && !_currentPlant.Controller.CanHarvest)
            ShowPlantGrowProcessWindow();
        else
            HidePlantGrowProcessWindow();

        if (!Controller.IsSelected.Value)
            ViewController.Instance.AudioManager.SoundChannel.Play("SelectedWeed");

        Controller.Select(true);

        var strain = _currentPlant != null ? _currentPlant.Controller.Strain : null;
        Hashtable notificationData = new Hashtable();
        notificationData.Add("StrainKey", strain);
        notificationData.Add("buffs", Controller.Buffs);
        Notification notification = new Notification(this, notificationData);
        NotificationCenter.Instance.PostNotification("PlanterTappedNotification", notification);
    }

    /// <summary>
    /// The outline mirrors selection. The grow window is hidden only when no active window is of
    /// the grow-process type, and product select windows are always closed before the buttons and
    /// remove-selection are refreshed.
    /// </summary>
    void Controller_IsSelected_ValueChanged(bool value)
    {
        _outline.Active = value;

        var openWindows = WindowsPool.Instance.GetAllActiveWindows();
        bool enter = false;
        foreach (BaseWindowController window in openWindows)
        {
            enter = enter || window.Type == WindowType.PlantGrowProcessWindow;
        }
        
        if (!enter)
            HidePlantGrowProcessWindow();

        WindowsPool.Instance.HideWindowsWithTypes(WindowType.ProductSelectWindow);

        UpdateWidgetsState(value);

        UpdateSelectionForRemove();
    }

    /// <summary>
    /// Routes this notification through the same handler using the current selection value.
    /// </summary>
    void Controller_IsSelected_SChanged(IPlanterController planter)
    {
        Controller_IsSelected_ValueChanged(planter.IsSelected.Value);
    }

    void ShowPlantGrowProcessWindow()
    {
        _plantGrowProcessWindowController.SetController(Controller);
        WindowsPool.Instance.ShowWindow(_plantGrowProcessWindowController);
    }

    void HidePlantGrowProcessWindow()
    {
        WindowsPool.Instance.HideWindow(_plantGrowProcessWindowController);
    }

    #region IRemovableObject

    /// <summary>
    /// Asks for confirmation and passes CleanUpCancel and CleanUp as the alert's two callbacks.
    /// </summary>
    public void Remove()
    {
        var alertWindow = new AlertWindowController(WindowsPool.Instance);
        alertWindow.ShowAlert("Alert", "Are you sure you want to delete this plant?",
            CleanUpCancel,
            CleanUp,
            BaseAlertController.AlertType.BtnDelNo,
            -1);
    }

    public void CleanUpCancel()
    {
    }

    /// <summary>
    /// The grow window and drag avatar are cleared before the check, so they are reset even when no
    /// plant view exists and the exception is thrown. The model plant is removed from the
    /// controller before its view is destroyed.
    /// </summary>
    public void CleanUp()
    {
        HidePlantGrowProcessWindow();
        _dragObject.SetAvatarOwner(null);
        _dragObject.enabled = false;

        if (_currentPlant != null)
        {
            Controller.RemoveCurrentPlant();
            Destroy(_currentPlant.gameObject);
            _currentPlant = null;
        }
        else
        {
            throw new InvalidOperationException("Current Plant is null");
        }

        UpdateSelectionForRemove();
    }

    public void SetSelectedForRemove(bool selected)
    {
        ((IMessageBusPoster)Messaging.GlobalMessageBus).Post(this, new SelectRamovableObjectMessage(this, selected));
    }

    /// <summary>
    /// An object counts as selected for removal only while the planter is selected and holds a
    /// plant.
    /// </summary>
    void UpdateSelectionForRemove()
    {
        SetSelectedForRemove(Controller.IsSelected.Value && Controller.HasPlant);
    }

    /// <summary>
    /// While dragging, the planter is flagged for removal; on release the flag falls back to the
    /// selection rule.
    /// </summary>
    void DragObjectController_IsDraggingChanged(bool dragging)
    {
        SetSelectedForRemove(dragging);
        if (!dragging)
            UpdateSelectionForRemove();
    }

    #endregion

    /// <summary>
    /// Floating UI button attached to the planter. It is created lazily on first Show under the
    /// dynamic buttons panel and then only toggled active, never destroyed here.
    /// </summary>
    private class DynamicButton
    {
        public readonly GameObject Prefab;

        private GameObject _button;
        private readonly Transform _transform;
        private readonly Action _callback;
        private readonly Vector3 _offset;
        private RectTransform _rectTransform;
        private RectTransform _dynamicButtonsTransform;

        public DynamicButton(Transform transform, GameObject prefab, Action callback, Vector3 offset)
        {
            Prefab = prefab;
            _callback = callback;
            _transform = transform;
            _offset = offset;
        }

        public void SetVisible(bool value)
        {
            if (value)
                Show();
            else
                Hide();
        }

        public void Show()
        {
            if (Prefab != null && _button == null)
            {
                // Instantiated inactive and wired to Action, so the callback is looked up at click
                // time.
                _button = GameObject.Instantiate(Prefab);
                _button.transform.SetParent(DynamicButtonsTransform);
                _button.SetActive(false);
                Button btn = _button.GetComponent<Button>();
                btn.onClick.AddListener(Action);
            }

            UpdatePosition(_offset);

            _button.SetActive(true);
        }

        public void Hide()
        {
            if (_button)
            {
                _button.SetActive(false);
            }
        }

        void Action()
        {
            if (_callback != null)
                _callback();
        }

        /// <summary>
        /// Maps the planter position plus offset to viewport space, then to panel coordinates
        /// centred on the panel. For example, viewport (0.75, 0.25) on a 1000x600 panel gives (250,
        /// -150), and viewport (0.5, 0.5) gives (0, 0).
        /// </summary>
        void UpdatePosition(Vector3 offset)
        {
            if (_button != null)
            {
                Vector3 pos = _transform.position + offset;
                RectTransform rectTransform = _button.GetComponent<RectTransform>();
                var mainCamera = InputManager.Instance.MainCamera;
                if (!mainCamera)
                    return;
                var viewport = mainCamera.WorldToViewportPoint(pos);
                Vector2 newPosition =
                    new Vector2(viewport.x * DynamicButtonsTransform.sizeDelta.x - DynamicButtonsTransform.sizeDelta.x * 0.5f,
                    viewport.y * DynamicButtonsTransform.sizeDelta.y - DynamicButtonsTransform.sizeDelta.y * 0.5f);

                rectTransform.anchoredPosition = newPosition;
                rectTransform.localScale = Vector3.one;
                rectTransform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Cached once the panel instance exists; while it does not, the property returns null and
        /// retries on the next access.
        /// </summary>
        RectTransform DynamicButtonsTransform
        {
            get
            {
                if (_dynamicButtonsTransform == null)
                {
                    var dynamicButtonPanel = DynamicButtonsPanelPresenter.Instance;
                    if (dynamicButtonPanel)
                    {
                        _dynamicButtonsTransform = dynamicButtonPanel.DynamicButtonsTransform;
                    }
                }
                return _dynamicButtonsTransform;
            }
        }

        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null && _button != null)
                {
                    _rectTransform = _button.GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }
    }

    /// <summary>
    /// The plant controller is captured before waiting, so the callback receives the plant that was
    /// watered. IsAlive is polled once per frame until no particles remain.
    /// </summary>
    IEnumerator WaitWhileParticleAnimationEnd(ParticleSystem particle, Action<IPlant> action)
    {
        var plant = _currentPlant.Controller;
        while (particle.IsAlive())
        {
            yield return null;
        }
        action?.Invoke(plant);
    }
}
