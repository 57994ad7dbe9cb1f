/*
 * Shows one weed container as a jar that can be tapped, dragged, selected and deleted. Create
 * takes an instance from the object pool, places it and calls Init. Init binds to the controller's
 * strain, change and selection events, registers for interaction and listens for the box-tap
 * notification; Recycle undoes these and returns the object to the pool. UpdateState drives the
 * view: the progress bar shows loaded minus reserved cells, an empty container is hidden, and a
 * reserved one is shown at half alpha until its reservation changes. Tapping a jar posts a
 * notification that makes other presenters deselect their containers.
 */
using System;
using InputSystem;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BoxProgress))]
public class WeedContainerPresenter : MonoBehaviour, IHasIdentifier, IRemovableObject, IInteractable, IAvatarOwner
{
    /// <summary>
    /// This is the holder's shared box avatar, not an object owned by this jar.
    /// </summary>
    private Image _avatarImage;
    private DragObjectController _dragObject;
    private ContainerAnimationController _containerAnimationController;

    [SerializeField]
    private MeshRenderer _labelRenderer;

    [SerializeField]
    private Text _textCapacityValue;

    [SerializeField]
    private JarVisualComponent _jarVisualComponent;
    
    [SerializeField]
    private BoxProgress _progressBar;

    /// <summary>
    /// Set in the constructor because a field initializer cannot pass this.
    /// </summary>
    private readonly Property<bool, IInteractable> _isInteractive;

    public event Action<bool> OnTapped;
    
    public event Action<bool> OnDragNDrop;
    
    public IWeedContainerController Controller { get; private set; }

    public DragObjectController DragObjectController
    {
        get { return _dragObject; }
    }

    public string Id
    {
        get { return Controller.Id; }
    }

    public Property<bool,IInteractable> IsInteractive { get { return _isInteractive;}}

    public WeedContainerPresenter()
    {
        _isInteractive = new Property<bool, IInteractable>(this);
    }

    public static WeedContainerPresenter Create(IWeedContainerController controller, GameObject prefab, Transform place)
    {
        // Pooled objects are looked up by the prefab's name.
        GameObject go = ObjectPoolManager.GetObject(prefab.name);
        go.transform.position = place.position;
        go.transform.rotation = place.rotation;
        var presenter = go.GetComponent<WeedContainerPresenter>();
        // SetParent keeps the world position and rotation by default, so the jar stays where it
        // was placed.
        presenter.transform.SetParent(place);
        presenter.Init(controller);
        return presenter;
    }

    public void Init(IWeedContainerController controller)
    {
        Controller = controller;
        Controller.PlantStrain.Bind(PlantType_Changed);
        Controller.Changed += OnControllerChanged;
        Controller.IsSelected.Changed += OnSelectedChanged;

        var holder = MonoSingleton<AvatarHolderPresenter>.Instance;
        var avatarInHolder = holder.BoxAvatar;
        _avatarImage = avatarInHolder.GetComponent<Image>();
        // The avatar is shared, so these scale and pivot values apply to every jar that uses it.
        _avatarImage.transform.localScale = new Vector2(0.8f, 0.8f);
        _avatarImage.rectTransform.pivot = new Vector2(0.5f, 0.2f);

        _jarVisualComponent.SetHighlighted(false);

        // Runs without animation, so a container that is empty at Init is hidden at once.
        UpdateState();

        gameObject.InitPresenters(Controller);
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;
        Game.Interaction.Register(this);
        NotificationCenter.Instance.AddObserver(BoxWasTappedNotificationHandler, "BoxWasTappedNotification", true);
    }

    public void ShowContainers(float alpha)
    {
        _containerAnimationController.Show(alpha);    
    }
    public void Recycle()
    {
        Controller.PlantStrain.Detach(PlantType_Changed);
        Controller.Changed -= OnControllerChanged;
        Controller.IsSelected.Changed -= OnSelectedChanged;
        // DeliveryEnded may have been subscribed by Show. Controller is set to null after all
        // unsubscribing, and later handlers check for null.
        Controller.Reserved.Changed -= DeliveryEnded;
        Controller = null;
        _jarVisualComponent.SetHighlighted(false);
        IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
        Game.Interaction.UnRegister(this);
        NotificationCenter.Instance.RemoveObserver(BoxWasTappedNotificationHandler, "BoxWasTappedNotification");
        // When no pool exists, the object is left as it is.
        if(MonoSingleton<ObjectPoolManager>.Exists)
            ObjectPoolManager.PutObject(gameObject);
    }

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

    private void OnControllerChanged(IWeedContainerController controller)
    {
        UpdateState(true);
        // Runs after UpdateState to override the drag state set there: dragging is allowed only
        // while the container holds something and is not being delivered.
        _dragObject.enabled = !controller.IsDelivering && !controller.IsEmpty;
    }

    private void OnSelectedChanged()
    {
        _jarVisualComponent.SetHighlighted(Controller.IsSelected.Value);
        SetSelectedForRemove(Controller.IsSelected.Value);
    }

    private void Awake()
    {
        _dragObject = GetComponent<DragObjectController>();
        // Awake wires the drag object and the animation controller before OnEnable, which depends
        // on _dragObject.
        _dragObject.SetAvatarOwner(this);
        _dragObject.ObjectOwner = this;
        _containerAnimationController = new ContainerAnimationController(gameObject);
    }

    private void OnEnable()
    {
        IsInteractive.Set(true);
        _dragObject.IsDragging.ValueChanged += DragObjectController_IsDraggingChanged;
        UpdateState();
        UnsubscribeOnTouchEvents();
        SubscribeOnTouchEvents();
    }

    private void OnDisable()
    {
        // After Init has hooked IsInteractive, setting it to false unsubscribes the touch handlers
        // through IsInteractive_ValueChanged.
        IsInteractive.Set(false);
        _dragObject.IsDragging.ValueChanged -= DragObjectController_IsDraggingChanged;
        _jarVisualComponent.SetHighlighted(false);
        SetSelectedForRemove(false);
    }

    private void SubscribeOnTouchEvents()
    {
        // Removing the handlers first keeps them from being added twice, since OnEnable and
        // changes to IsInteractive both reach this method.
        UnsubscribeOnTouchEvents();
        InputManager.Instance.OnSimpleTap += HandleOnSimpleTap;
        InputManager.Instance.OnDragStart += HandleOnDragStart;
    }

    private void UnsubscribeOnTouchEvents()
    {
        // Skipped when no InputManager singleton exists.
        if (MonoSingleton<InputManager>.Exists)
        {
            InputManager.Instance.OnDragStart -= HandleOnDragStart;
            InputManager.Instance.OnSimpleTap -= HandleOnSimpleTap;
        }
    }

    private void BoxWasTappedNotificationHandler(Notification n)
    {
        // The sender is the tapped container's controller. Every other presenter deselects its own
        // container, so one tap leaves at most the tapped one selected.
        if(Controller != null && Controller != n.Sender)
            Controller.Select(false);
    }

    private void HandleOnDragStart(Gesture gesture)
    {
        // Gestures over UI are ignored.
        if (gesture == null || gesture.UITouch)
        {
            return;
        }
            
        GameObject touchedObject = gesture.Target;
        bool touchedIntoBox = false;
        // A hit on the jar itself or on any of its descendants counts as touching this box.
        if (touchedObject != null &&
            (touchedObject.Equals(gameObject) || touchedObject.transform.IsChildOf(transform)))
        {
            touchedIntoBox = true;
        }

        // Raised on every non-UI drag start, with true only when the drag began on this jar.
        if (OnDragNDrop != null)
        {
            OnDragNDrop(touchedIntoBox);
        }
        

    }
    
    private void HandleOnSimpleTap(Gesture gesture)
    {
        if (gesture == null || gesture.UITouch)
        {
            return;
        }
            
        GameObject touchedObject = gesture.Target;
        bool touchedIntoBox = false;
        if (touchedObject != null &&
            (touchedObject.Equals(gameObject) || touchedObject.transform.IsChildOf(transform)))
        {
            touchedIntoBox = true;
            // The controller is the sender so that BoxWasTappedNotificationHandler in each
            // presenter can compare against its own controller.
            Notification notification = new Notification(Controller);
            NotificationCenter.Instance.PostNotification("BoxWasTappedNotification", notification);
        }

        // Raised on every non-UI tap, so listeners can also react with false to taps elsewhere.
        if (OnTapped != null)
        {
            OnTapped(touchedIntoBox);
        }
        

    }

    private void UpdateState(bool animated = false)
    {
        if (Controller == null)
        {
            return;
        }
        // Reserved cells do not count as loaded. For example, 10 loaded, 3 reserved and capacity
        // 20 give a bar of 0.35 and the text "7/20".
        SetProgressBarValue(Controller.LoadedCells - Controller.ReservedCells, Controller.Capacity);

        bool hidden = Controller.IsEmpty;
        // Only OnControllerChanged requests an animated hide; Init and OnEnable hide at once.
        if (hidden)
        {
            Hide(animated);
        }
        else
        {
            Show();
        }
    }

    private void SetProgressBarValue(int loaded, int capacity)
    {
        // With zero capacity the float division gives NaN or infinity instead of throwing.
        _progressBar.Value = (float)loaded/capacity;
        // The jar's contents are hidden when no unreserved cells remain, even if reserved cells
        // are still loaded.
        _jarVisualComponent.SetEmpty(loaded == 0);

        if (Controller != null)
        {
            if (_textCapacityValue != null)
            {
                // The label is blank while delivering, for warehouse board or conveyor containers,
                // or when nothing unreserved is loaded.
                if (Controller.IsDelivering ||
                    Controller.BuildingType == WeedContainerBuildingTypes.WarehouseBoard ||
                    Controller.BuildingType == WeedContainerBuildingTypes.WarehouseConveyor ||
                    loaded == 0)
                    _textCapacityValue.text = string.Empty;
                else
                    _textCapacityValue.text = string.Format("{0}/{1}", loaded, capacity);
            }
                
        }
        else
        {
            Logger.Error.Log("Controller is null in WeedContainerPresenter");
        }
        
    }

    private void PlantType_Changed(PlantsModels.PlantStrain plantType)
    {
        if (plantType == null)
        {
            return;
        }
        var strainIconSprite = plantType.GetStrainIcon();
        // The label gets its own material instance, whose texture becomes the strain icon.
        var material = _labelRenderer.material;
        material.mainTexture = strainIconSprite.texture;
        _labelRenderer.material = material;
        if (Controller != null)
        {
            // Colors are read from the controller's current strain value, not from the argument.
            _jarVisualComponent.UpdateSpritesColor(Controller.PlantStrain.Value);    
        }
        else
        {
            Logger.Error.Log("Controller is null in WeedContainerPresenter");
        }
        
    }

    private void Show()
    {
        if (Controller != null)
        {
            // Reserved containers are drawn half transparent and the rest fully opaque.
            _containerAnimationController.Show(Controller.Reserved.Value ? 0.5f : 1f);
            if (Controller.Reserved.Value)
            {
                // Removing before adding keeps DeliveryEnded subscribed only once when Show runs
                // repeatedly.
                Controller.Reserved.Changed -= DeliveryEnded;
                Controller.Reserved.Changed += DeliveryEnded;
            }
            _dragObject.enabled = !Controller.IsDelivering;
        }
        else
        {
            Logger.Error.Log("Controller is null in WeedContainerPresenter");
        }
        
    }

    private void DeliveryEnded()
    {
        // Full alpha is restored before UpdateState. The handler then unsubscribes itself, so it
        // runs once per reservation.
        _containerAnimationController.Show();
        UpdateState();
        if (Controller != null)
        {
            Controller.Reserved.Changed -= DeliveryEnded;    
        }
        else
        {
            Logger.Warning.Log("Controller is null WeedContainerPresenter");    
        }
        
    }

    private void Hide(bool animated = false)
    {
        _containerAnimationController.Hide(animated);
        // Hiding in the middle of a drag also hides the drag avatar.
        if (_dragObject.IsDragging)
        {
            _avatarImage.gameObject.SetActive(false);
        }
        // A hidden container no longer waits for its reservation to end.
        if (Controller != null && Controller.Reserved.Value)
        {
            Controller.Reserved.Changed -= DeliveryEnded;
        }
        _dragObject.enabled = false;
    }

    #region IAvatarOwner

    public GameObject GetAvatar()
    {
        _avatarImage.SetNativeSize();
        _avatarImage.gameObject.SetActive(true);
        // Setting the index to the child count moves the avatar to the last sibling, so it draws
        // above its siblings.
        _avatarImage.transform.SetSiblingIndex(_avatarImage.transform.parent.childCount);
        return _avatarImage.gameObject;
    }

    public Rect GetViewRect()
    {
        return new Rect();
    }

    public void OnAvatarReturned()
    {
        _avatarImage.gameObject.SetActive(false);
    }

    #endregion

    public void Remove()
    {
        // Removal is ignored while the container is being delivered.
        if (Controller != null && Controller.IsDelivering)
        {
            return;
        }
        string title = "Alert";
        string message = "Delete the Jar and its contents?";
        var alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
        var alertType = BaseAlertController.AlertType.BtnDelNo;
        // OnAvatarReturned hides the drag avatar. RemoveRequest plays a sound and asks the
        // controller to remove the container.
        alert.ShowAlert(title, message, OnAvatarReturned, RemoveRequest, alertType, -1);
    }

    public void SetSelectedForRemove(bool selected)
    {
        ((Core.Messaging.IMessageBusPoster)Core.Messaging.Messaging.GlobalMessageBus).Post(this,
            new SelectRamovableObjectMessage(this, selected));
    }

    private void DragObjectController_IsDraggingChanged(bool dragging)
    {
        if (Controller != null)
        {
            // The jar stays marked for removal while it is selected or being dragged.
            SetSelectedForRemove(Controller.IsSelected.Value || dragging);
        }
    }
    private void RemoveRequest()
    {
        MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Trash", false, 0f);
        // This presenter only requests removal; the controller's handling of that request does the
        // removal.
        Controller.RequestRemoving();
    }

    private void OnDestroy()
    {
        // Repeats Recycle's cleanup for a jar destroyed without being recycled. When Controller is
        // already null, only the interaction and input hooks are removed.
        IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
        Game.Interaction.UnRegister(this);
        UnsubscribeOnTouchEvents();
        if (Controller != null)
        {
            Controller.PlantStrain.Detach(PlantType_Changed);
            Controller.Changed -= OnControllerChanged;
            Controller.IsSelected.Changed -= OnSelectedChanged;
            Controller.Reserved.Changed -= DeliveryEnded;
            NotificationCenter.Instance.RemoveObserver(BoxWasTappedNotificationHandler, "BoxWasTappedNotification");
        }
    }
}
