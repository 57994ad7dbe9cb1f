/*
 * Shows a floating HUD delivery widget above a weed container and keeps it in step with the
 * container controller's Changed and IsSelected events. Both events lead to
 * UpdateDeliveryRequired, which either forces _deliveryRequired to true or recomputes it.
 * UpdateDeliveryButtonVisibility then shows the widget at once or after 0.5 s through the Director
 * scheduler, or hides it. ShowDeliveryButton takes a pooled button on demand, wires it to
 * controller actions, picks which parts are active, places it over the object and hooks the
 * controller timer to the progress bar. HideDeliveryButton returns the button to the pool, so it
 * exists only while shown.
 */
using UnityEngine;
using GameConstants;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(WeedContainerPresenter))]
public class WeedContainerDeliveryBehaviour : BehaviourPresenter<IWeedContainerController>
{
	/// <summary>
	/// World-space lift of 1.7 units on Y above this transform, where the widget is anchored.
	/// </summary>
	private static readonly Vector3 Offset = new Vector3(0, 1.7f, 0);

	[SerializeField]
	private GameObject _deliveryButtonPrefab;
	/// <summary>
	/// Pooled widget instance; null whenever the widget is hidden.
	/// </summary>
	private GameObject _deliveryButton;
	private RectTransform _deliveryButtonRectTransform;

	private IWeedContainerController _controller;
	/// <summary>
	/// Cached answer to "should the widget show", compared against each recomputation so that
	/// unchanged results cause no refresh.
	/// </summary>
	private bool _deliveryRequired;
    /// <summary>
    /// Last selection state seen by CheckChangeDeliveryRequired; any change in it counts as
    /// requiring a refresh.
    /// </summary>
    private bool _selected;
	/// <summary>
	/// Whole seconds last written to the progress label. StopTimer sets it to -1 so the next tick
	/// always rewrites the label.
	/// </summary>
	private int _lastProgressTime;
    /// <summary>
    /// Key of the pending delayed show; 0 means none is pending, which is why every check is "&gt;
    /// 0".
    /// </summary>
    private uint _showDeliveryButtonShedulerKey;
	private WeedConteinerDeliveryButtonHelper _deliveryButtonHelper;

	/// <summary>
	/// Force modes set _deliveryRequired to true without recomputing it. Default modes refresh only
	/// when CheckChangeDeliveryRequired reports a change. WithDelay routes the show through the 0.5
	/// s scheduler.
	/// </summary>
	private enum eUpdateMode
	{
		DefaultWithDelay,
		DefaultWithoutDelay,
		ForceWithDelay,
		ForceWithoutDelay
	}

	private bool CanShowButton
	{
		get { return enabled && gameObject.activeInHierarchy; }
	}
	/// <summary>
	/// Hiding must happen before _controller is replaced, because DeInitButton removes listeners
	/// that are bound to the current controller's methods. Swapping first would leave the old
	/// delegates attached to the pooled button.
	/// </summary>
	public override void Init(IWeedContainerController controller)
	{
		UnubscribeForContaiberChanged();
		HideDeliveryButton();
		_controller = controller;
		SubscribeForContaiberChanged();
		UpdateDeliveryRequired(eUpdateMode.DefaultWithDelay);
	}

	/// <summary>
	/// Gets the widget from the pool by prefab name. DeInitButton removes each listener added here
	/// one for one, and both use _controller's method groups, so the controller must not change
	/// between the two calls.
	/// </summary>
	private void InitButton()
	{
		if(_deliveryButtonPrefab != null && _deliveryButton == null)
		{
			_deliveryButton = ObjectPoolManager.GetObject(_deliveryButtonPrefab.name);
			_deliveryButtonHelper = _deliveryButton.GetComponent<WeedConteinerDeliveryButtonHelper>();
			_deliveryButtonHelper.DeliveryToWarehouse.onClick.AddListener(OnDeliveryButtonClicked);
            // Listeners run in the order they were added, so the controller pauses or resumes
            // before SwitchPlayPauseButton reads the timer's new paused state.
            _deliveryButtonHelper.PauseDeliveryProgress.onClick.AddListener(_controller.PauseDelivering);
            _deliveryButtonHelper.PauseDeliveryProgress.onClick.AddListener(SwitchPlayPauseButton);
            _deliveryButtonHelper.ResumeDeliveryProgress.onClick.AddListener(_controller.ResumeDelivering);
            _deliveryButtonHelper.ResumeDeliveryConveyor.onClick.AddListener(_controller.ResumeDelivering);
			_deliveryButtonHelper.ResumeDeliveryProgress.onClick.AddListener(SwitchPlayPauseButton);
			_deliveryButtonHelper.InstantlyDeliveringButton.onClick.AddListener(_controller.DeliverInstantly);
			_deliveryButtonHelper.ButtonDeliveryNow.onClick.AddListener(_controller.RequestDelivery);
			// Added after DeliverInstantly, so the conveyor sound checks DeliveryType as it stands
			// after the instant delivery has run.
			_deliveryButtonHelper.InstantlyDeliveringButton.onClick.AddListener(OnDeliverInstantly);
			_deliveryButtonHelper.JarInfoButton.onClick.AddListener(ShowInfo);
			_deliveryButtonRectTransform = _deliveryButton.GetComponent<RectTransform>();
		}
	}
	/// <summary>
	/// Removes the listeners, deactivates the widget and returns it to the pool only while the pool
	/// singleton still exists. The reference is dropped either way.
	/// </summary>
	private void DeInitButton()
	{
		if(_deliveryButton != null)
		{
			_deliveryButtonHelper.DeliveryToWarehouse.onClick.RemoveListener(OnDeliveryButtonClicked);
            _deliveryButtonHelper.PauseDeliveryProgress.onClick.RemoveListener(_controller.PauseDelivering);
            _deliveryButtonHelper.PauseDeliveryProgress.onClick.RemoveListener(SwitchPlayPauseButton);
            _deliveryButtonHelper.ResumeDeliveryProgress.onClick.RemoveListener(_controller.ResumeDelivering);
            _deliveryButtonHelper.ResumeDeliveryConveyor.onClick.RemoveListener(_controller.ResumeDelivering);
			_deliveryButtonHelper.ResumeDeliveryProgress.onClick.RemoveListener(SwitchPlayPauseButton);
			_deliveryButtonHelper.InstantlyDeliveringButton.onClick.RemoveListener(_controller.DeliverInstantly);
			_deliveryButtonHelper.ButtonDeliveryNow.onClick.RemoveListener(_controller.RequestDelivery);
			_deliveryButtonHelper.InstantlyDeliveringButton.onClick.RemoveListener(OnDeliverInstantly);
			_deliveryButtonHelper.JarInfoButton.onClick.RemoveListener(ShowInfo);
			_deliveryButtonRectTransform = null;
			_deliveryButtonHelper = null;
			_deliveryButton.SetActive(false);
			if (MonoSingleton<ObjectPoolManager>.Exists)
			{
				ObjectPoolManager.PutObject(_deliveryButton);
			}
			_deliveryButton = null;
		}
	}

    /// <summary>
    /// Reuses the pool's product-selling window if there is one; otherwise it creates and
    /// initializes a new one. It then loads the container's strain and shows the window, hiding all
    /// others except the debug info window type.
    /// </summary>
    private void ShowInfo()
    {
        var info = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ProductSellingWindow) as ProductSellingWindowController;
        if (info == null)
        {
            info = new ProductSellingWindowController(WindowsPriority.MiddlePriority);
            info.Init();
        }
        info.UpdateProductInfo(null, _controller.PlantStrain.Value);

        MonoSingleton<WindowsPool>.Instance.ShowWindow(info);
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
    }
    /// <summary>
    /// Restores the handlers that OnDisable removed; unsubscribing first keeps them from being
    /// attached twice. The widget itself reappears only on the next Changed or selection event.
    /// </summary>
    private void OnEnable()
    {
        if(_controller == null)  return;
		UnubscribeForContaiberChanged();
        SubscribeForContaiberChanged();
    }
	private void OnDeliverInstantly()
	{
		if (_controller.DeliveryType == WeedContainerDeliveryTypes.ConveyorToSellhouse)
		{
			MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Conveyor_Belt", looped: false);
		}
	}
    private void SubscribeForContaiberChanged()
    {
        _controller.Changed += ContainerChanged;
        _controller.IsSelected.Changed += OnSelectedChanged;
    }
	private void UnubscribeForContaiberChanged()
	{
		if(_controller != null)
		{
			_controller.Changed -= ContainerChanged;
			_controller.IsSelected.Changed -= OnSelectedChanged;
		}
	}
	/// <summary>
	/// Cancels a pending delayed show only while the Director singleton still exists.
	/// </summary>
	private void OnDisable()
	{
		if(_controller == null)  return;
		UnubscribeForContaiberChanged();
		HideDeliveryButton();
		if (_showDeliveryButtonShedulerKey > 0 && MonoSingleton<Director>.Exists)
		{
		    MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_showDeliveryButtonShedulerKey);
		}
		
	}
	/// <summary>
	/// Destruction reuses the same cleanup as disabling.
	/// </summary>
	private void OnDestroy()
	{
		OnDisable();
	}
	/// <summary>
	/// With delivery enabled, every container change forces the widget to refresh after the delay.
	/// With delivery disabled, the requirement is recomputed first.
	/// </summary>
	private void ContainerChanged(IWeedContainerController container)
	{
        if (_controller.DeliveryType != WeedContainerDeliveryTypes.Disable)
        {
            UpdateDeliveryRequired(eUpdateMode.ForceWithDelay);
        }
        else
        {
            UpdateDeliveryRequired(eUpdateMode.DefaultWithDelay);
        }
	}
    private void OnSelectedChanged()
    {
        // Board containers refresh at once on every selection change. Conveyors force a refresh
        // only while delivering, and grow house containers refresh only then. Other building types
        // ignore selection here.
        switch (_controller.BuildingType) {
        case WeedContainerBuildingTypes.WarehouseBoard:
            UpdateDeliveryRequired(eUpdateMode.ForceWithoutDelay);
            break;
		case WeedContainerBuildingTypes.WarehouseConveyor:
			if (_controller.IsDelivering) {
				UpdateDeliveryRequired(eUpdateMode.ForceWithoutDelay);
			} else {
				// A conveyor that is not delivering still recomputes, and it shows or hides
				// without delay only if the result changed.
				UpdateDeliveryRequired(eUpdateMode.DefaultWithoutDelay);
			}
            break;
		case WeedContainerBuildingTypes.Growhouse:
			if (_controller.IsDelivering) {
				UpdateDeliveryRequired(eUpdateMode.ForceWithoutDelay);
			}
            break;
        }
    }
    /// <summary>
    /// Force paths skip CheckChangeDeliveryRequired, so _selected is not updated on them. Example:
    /// ForceWithDelay sets _deliveryRequired to true and schedules a show 0.5 s later, provided the
    /// component can show.
    /// </summary>
    private void UpdateDeliveryRequired(eUpdateMode updateMode)
	{
		if (_controller == null) return;

		switch (updateMode)
		{
			case eUpdateMode.ForceWithDelay:
			case eUpdateMode.ForceWithoutDelay:
				_deliveryRequired = true;
				UpdateDeliveryButtonVisibility(updateMode == eUpdateMode.ForceWithDelay);
				break;
			case eUpdateMode.DefaultWithDelay:
			case eUpdateMode.DefaultWithoutDelay:
				if (CheckChangeDeliveryRequired())
				{
					UpdateDeliveryButtonVisibility(updateMode == eUpdateMode.DefaultWithDelay);
				}
				break;
		}
	}
    /// <summary>
    /// Returns true when the cached requirement changed. A changed selection alone counts: it
    /// records the new selection and sets the requirement to true. Otherwise conveyor-to-sellhouse
    /// and warehouse-to-conveyor need the container to be unreserved and delivering, a destination
    /// that is not ready needs only unreserved, and other types use IsShowDeliverButton. Example:
    /// WarehouseToConveyor, not reserved, delivering, cached false gives true and caches true.
    /// </summary>
    private bool CheckChangeDeliveryRequired()
    {
        if (_selected != _controller.IsSelected.Value)
        {
            _selected = _controller.IsSelected.Value;
            return _deliveryRequired = true;
        }

        bool shouldForce = _controller.DeliveryType == WeedContainerDeliveryTypes.ConveyorToSellhouse ||
                           _controller.DeliveryType == WeedContainerDeliveryTypes.WarehouseToConveyor ||
                           _controller.DeliveryType == WeedContainerDeliveryTypes.DestinationStorageIsNotReady;

        bool delRequired;
        if (!shouldForce)
        {
            delRequired = _controller.IsShowDeliverButton;
        } else if (_controller.DeliveryType != WeedContainerDeliveryTypes.DestinationStorageIsNotReady)
        {
            delRequired = !_controller.Reserved.Value && _controller.IsDelivering;
        }
        else
        {
            delRequired = !_controller.Reserved.Value;
        }
		
        if (_deliveryRequired == delRequired) return false;
        _deliveryRequired = delRequired;
        return true;
    }

	/// <summary>
	/// The delayed path cancels any pending key before scheduling, so at most one delayed show is
	/// pending.
	/// </summary>
	private void UpdateDeliveryButtonVisibility(bool useDelay = true)
	{
		if (_deliveryRequired && CanShowButton)
		{
		    if (!useDelay)
		    {
		        ShowDeliveryButton();
		    }
		    else
		    {
                if (_showDeliveryButtonShedulerKey > 0)
                {
                    MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_showDeliveryButtonShedulerKey);
                }
                _showDeliveryButtonShedulerKey = MonoSingleton<Director>.Instance.Scheduler.Schedule(ShowDeliveryButton, .5f);
		    }
		}
		else
		{
			HideDeliveryButton();
		}
	}
	/// <summary>
	/// Runs directly or as the scheduled job. The key is cleared so that a later cancel cannot
	/// target a job that has already run.
	/// </summary>
	private void ShowDeliveryButton()
	{
		if (_deliveryButton == null)
		{
			InitButton();
		}

		if (_showDeliveryButtonShedulerKey > 0)
		{
		    MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_showDeliveryButtonShedulerKey);
		}
		_showDeliveryButtonShedulerKey = 0;
		// Every status part is hidden first. The early return then leaves them hidden when the
		// component cannot show, when delivery is disabled and the controller cannot deliver, or
		// when the container is not full.
		_deliveryButtonHelper.SetVisible(false);
		var isDeliveryDisabled = _controller.DeliveryType == WeedContainerDeliveryTypes.Disable;
 
		if (!CanShowButton || (isDeliveryDisabled && !_controller.CanDeliver) || !_controller.IsFull) return;
 		
		// The destination is not ready and nothing is being delivered yet; this picks the "full"
		// or "not ready" status.
		var deliveryConditionsAreNotReady = _controller.DeliveryType == WeedContainerDeliveryTypes.DestinationStorageIsNotReady && !_controller.IsDelivering;
		var showNotReady = _controller.DeliveryType == WeedContainerDeliveryTypes.GrowhouseToSellhouse || _controller.DeliveryType == WeedContainerDeliveryTypes.GrowhouseToWarehouse;
		// Paused status appears only while unselected; a selected container of type
		// DeliveryIsPause shows the conveyor paused object instead.
		var showPaused = ((_controller.IsDelivering && _controller.Timer != null && _controller.Timer.isPaused) ||
				_controller.DeliveryType == WeedContainerDeliveryTypes.DeliveryIsPause) &&
				!_controller.IsSelected.Value;
		var showSellButton = _controller.BuildingType == WeedContainerBuildingTypes.WarehouseBoard;
		var showPausedBigConveyor = _controller.DeliveryType == WeedContainerDeliveryTypes.DeliveryIsPause && _controller.IsSelected.Value;

		_deliveryButtonHelper.DeliveryPausedConveyor.SetActive(showPausedBigConveyor);
		_deliveryButtonHelper.DeliveryPausedObject.SetActive(showPaused && !deliveryConditionsAreNotReady);
		_deliveryButtonHelper.DeliveryFullObject.SetActive(!showNotReady && deliveryConditionsAreNotReady);
		_deliveryButtonHelper.DeliveryNotReadyObject.SetActive(showNotReady && deliveryConditionsAreNotReady);
        // Progress shows only while delivering and no other status is shown, using the selected or
        // unselected variant.
        if(!showNotReady && !deliveryConditionsAreNotReady && !showPaused && _controller.IsDelivering)
        {
            _deliveryButtonHelper.DeliveryProgressSelectedObject.SetActive(_controller.IsSelected.Value);
            _deliveryButtonHelper.DeliveryProgressUnselectedObject.SetActive(!_controller.IsSelected.Value);
        }
        else
        {
            _deliveryButtonHelper.DeliveryProgressSelectedObject.SetActive(false);
            _deliveryButtonHelper.DeliveryProgressUnselectedObject.SetActive(false);
        }



		// Example: GrowhouseToSellhouse gives showNotReady true and deliveryConditionsAreNotReady
		// false, so only this button object is active.
		_deliveryButtonHelper.DeliveryButtonObject.SetActive(showNotReady && !deliveryConditionsAreNotReady);
		// Shown only for a selected warehouse board whose delivery type is Disable.
		_deliveryButtonHelper.DeliveryNowButton.SetActive(isDeliveryDisabled && showSellButton && _controller.IsSelected.Value);
		// Moving the widget to the last sibling draws it above the other children of its parent.
		_deliveryButtonRectTransform.SetAsLastSibling();
		SetupUI();
		
		SetupTimer();
	}

    /// <summary>
    /// Chosen from the selection state at each read, so Show, Hide and the progress updates always
    /// target the bar that matches the current selection.
    /// </summary>
    UIProgressBarPresenter progressDeliveringBar { 
        get { return _controller.IsSelected.Value ? _deliveryButtonHelper.ProgressDeliveringBarSelected : _deliveryButtonHelper.ProgressDeliveringBarUnselected; } 
    }

	/// <summary>
	/// StopTimer runs first so that repeated shows do not stack timer subscriptions; the bar is
	/// then filled from the current time at once rather than on the next tick.
	/// </summary>
	private void SetupTimer()
	{
		if(_controller.IsDelivering)
		{
		    SwitchPlayPauseButton();
			StopTimer();
			_controller.Timer.OnTimeChangedEvent += SetDeliveryBarValue;
			_controller.Timer.OnTimerEndedEvent += StopTimer;
			SetDeliveryBarValue(_controller.Timer.CurrentTime);
		    progressDeliveringBar.Show();

		}
		else
		{
		    progressDeliveringBar.Hide();
		}
	}

    /// <summary>
    /// Acts only while selected: a running timer shows Pause and a paused timer shows Resume.
    /// </summary>
    private void SwitchPlayPauseButton()
    {
        if (_controller != null && _controller.Timer != null)
        {
            if (_controller.IsSelected.Value)
            {
                bool paused = !_controller.Timer.isPaused;
                _deliveryButtonHelper.PauseDeliveryProgress.gameObject.SetActive(paused);
                _deliveryButtonHelper.ResumeDeliveryProgress.gameObject.SetActive(!paused);
            }
        }
    }

	/// <summary>
	/// Projects the lifted world point to the viewport (0–1) and then to anchored coordinates
	/// centred on the main canvas. Example: viewport (0.75, 0.5) on a 1920×1080 canvas gives (1440
	/// − 960, 540 − 540) = (480, 0).
	/// </summary>
	private void SetupUI()
	{
		var currentPosition = transform.position + Offset;
		var cameraHUD = CanvasFinder.GetMainCanvasRectTransform();

		var temp = MonoSingleton<InputSystem.InputManager>.Instance.MainCamera.WorldToViewportPoint(currentPosition);
		var WorldObject_ScreenPosition = new Vector2((temp.x*cameraHUD.sizeDelta.x) - cameraHUD.sizeDelta.x*0.5f, (temp.y*cameraHUD.sizeDelta.y) - cameraHUD.sizeDelta.y*0.5f);
		_deliveryButtonRectTransform.anchoredPosition = WorldObject_ScreenPosition;
		_deliveryButtonRectTransform.localScale = Vector3.one*1.3f;
		_deliveryButtonRectTransform.localRotation = Quaternion.identity;

		// With at most one bought building the label is always "To Shop"; otherwise it follows the
		// delivery type.
		bool showTutorStyle = Game.Controller.City.BoughtBuildings.Count > 1;
		_deliveryButtonHelper.TextDeliveryButton.SetText(showTutorStyle ? GetText() : "To Shop");
		_deliveryButton.SetActive(true);
	}
	/// <summary>
	/// Also subscribed as the timer's end handler, so it detaches itself from the timer when the
	/// timer finishes.
	/// </summary>
	public void StopTimer()
	{
	    _lastProgressTime = -1;
		if(_controller != null && _controller.Timer != null)
		{
			_controller.Timer.OnTimeChangedEvent -= SetDeliveryBarValue;
			_controller.Timer.OnTimerEndedEvent -= StopTimer;
		}
	}
	/// <summary>
	/// The time argument is ignored; progress and remaining time are read straight from the timer.
	/// The label shows the truncated remaining time plus one, so 2.3 s shows "3s" and 0 s shows
	/// "1s", and it is rewritten only when that number changes.
	/// </summary>
	private void SetDeliveryBarValue(float time)
	{
		if(_controller.IsDelivering)
		{
			_deliveryButtonHelper.ProgressBarValue.color = _controller.Reserved.Value ? _deliveryButtonHelper.ProgressBarReserved : _deliveryButtonHelper.ProgressBarDelivered;
			progressDeliveringBar.SetProgress (_controller.Timer.Progress);
		    int curTime = (int) _controller.Timer.RemainingTime + 1;
		    if (curTime != _lastProgressTime)
		    {
		        progressDeliveringBar.SetValueProgress(curTime + "s");
		        _lastProgressTime = curTime;
		    }
		}
	}

	/// <summary>
	/// Types not listed here give an empty label.
	/// </summary>
	private string GetText()
	{
		switch(_controller.DeliveryType)
		{
			case WeedContainerDeliveryTypes.GrowhouseToSellhouse:
			case WeedContainerDeliveryTypes.ConveyorToSellhouse:
				return "To Shop";
			case WeedContainerDeliveryTypes.GrowhouseToWarehouse:
				return "To Warehouse";
			case WeedContainerDeliveryTypes.WarehouseToConveyor:
				return "To Conveyor";
		}

		return string.Empty;
	}

	/// <summary>
	/// Always clears _deliveryRequired. The Unity object check on the widget skips DeInitButton
	/// when there is no widget.
	/// </summary>
	private void HideDeliveryButton()
	{
		if(_deliveryButtonHelper != null) {
			_deliveryButtonHelper.SetVisible(false);
		}
		if(_controller != null)
		{
			StopTimer();
		}
		_deliveryRequired = false;
		if (_deliveryButton) {
			DeInitButton();
		}
	}

	private void OnDeliveryButtonClicked()
	{
		if(_controller != null)
		{
			_controller.RequestDelivery();
		}
	}
}

/// <summary>
/// Holds the widget's scene references. SetVisible toggles the status and progress objects and the
/// delivery-now button, but not DeliveryPausedConveyor or the individual Button fields.
/// </summary>
public class WeedConteinerDeliveryButtonHelper : MonoBehaviour
{
	public Button DeliveryToWarehouse;
	public Button InstantlyDeliveringButton;
	public Button PauseDeliveryProgress;
	public Button ResumeDeliveryProgress;
	public Button ResumeDeliveryConveyor;
	public Button ButtonDeliveryNow;

	public Button JarInfoButton;

	public GameObject DeliveryProgressSelectedObject;
    public GameObject DeliveryProgressUnselectedObject;
	public GameObject DeliveryButtonObject;
	public GameObject DeliveryNotReadyObject;
	public GameObject DeliveryPausedObject;
    public GameObject DeliveryFullObject;

	public GameObject DeliveryNowButton;
	public GameObject DeliveryPausedConveyor;

	public UILabelPresenter TextDeliveryButton;

    public UIProgressBarPresenter ProgressDeliveringBarSelected;
    public UIProgressBarPresenter ProgressDeliveringBarUnselected;

	public Color ProgressBarDelivered;
	public Color ProgressBarReserved;

	public Image ProgressBarValue;

	public void SetVisible(bool visible)
	{
		DeliveryProgressSelectedObject.SetActive(visible);
        DeliveryProgressUnselectedObject.SetActive(visible);
		DeliveryButtonObject.SetActive(visible);
		DeliveryNotReadyObject.SetActive(visible);
		DeliveryPausedObject.SetActive(visible);
        DeliveryFullObject.SetActive(visible);
		DeliveryNowButton.SetActive(visible);
	}
}
