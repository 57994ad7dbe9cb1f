/*
 * Makes an object draggable by touch. While the object is interactive it listens to the
 * InputManager drag events and checks whether a drag began on it: by the gesture target for a 3D
 * object, or by a screen rectangle otherwise. Once dragging starts, each drag event is turned into
 * a world point that moves Position and the optional avatar and raises OnPositionChange.
 * IsInteractive, which follows OnEnable and OnDisable, and the visibility events of the assigned
 * CameraVisionTest both switch the touch subscription on and off. OnActionEnded or
 * OnActionCanceled is called from outside to close a drag, and can be told to clear the owners
 * once it ends.
 */
using System;
using InputSystem;
using UnityEngine;

public class DragObjectController : MonoBehaviour, IHasIdentifier, IInteractable
{
    /// <summary>
    /// With Both, a drag starts on touch down. With Horizontal or Vertical, it waits for the first
    /// movement whose larger axis matches.
    /// </summary>
    public enum eDirection
    {
        Horizontal,
        Vertical,
        Both
    }

    [SerializeField]
    private GameConstants.DragAndDrop.DnDLayer _dragAndDropLayer = GameConstants.DragAndDrop.DnDLayer.All;

    [SerializeField]
    private eDirection _allowDragDirection = eDirection.Both;
    
    [SerializeField]
    private string _id;
    private DragAndDropZone _currentDropZone;
    [SerializeField]
    private bool _isObjectIn3DSpace;
    [SerializeField]
    private bool _isAvatarIn3DSpace;

    private CameraVisionTest _visionTest;

    [SerializeField]
    private bool _isAvatarMoving;
    /// <summary>
    /// Screen-space area tested against touch positions when the object is not in 3D. It is
    /// refreshed from the avatar owner's view rect in SetAvatarOwner, and on every test while
    /// _isAvatarMoving is set.
    /// </summary>
    [SerializeField]
    private Rect _touchRect;

	[SerializeField]
	private bool _useAdditionalCheckForUITouch;
    /// <summary>
    /// True from a drag start that landed on this object until the next drag end; OnDrag does
    /// nothing while it is false.
    /// </summary>
    private bool _isTouchInRect;
    /// <summary>
    /// Set while a drag is running so ClearDragObject is deferred to OnActionEnded or
    /// OnActionCanceled.
    /// </summary>
    private bool _clearOnEnd;
    /// <summary>
    /// Set by OnActionCanceled so later drag events stop moving the object; the next drag start
    /// clears it.
    /// </summary>
    private bool _isDragCanceled;
    /// <summary>
    /// Guards against adding the three InputManager handlers twice.
    /// </summary>
    private bool _touchSubscription;

    private readonly BoolProperty _isDragging = new BoolProperty(false);
    private Vector2 _startTouchPosition = Vector2.zero;
    /// <summary>
    /// Displacement gathered before the drag starts, used only by the direction test in
    /// DelayedDrag.
    /// </summary>
    private Vector2 _startMoveOffset = Vector2.zero;
    private IAvatarOwner _avatarOwner;
    private GameObject _avatar;

    public event Action OnDragStart;
    public event Action<Vector3> OnPositionChange;
    public event Action<DragAndDropZone> OnDropZoneChanged;
    public event Action OnDragEnd;

    public DragAndDropZone CurrentDropZone
    {
        get { return _currentDropZone; }
        set
        {
            // Assigning the same zone again raises no OnDropZoneChanged.
            if (_currentDropZone == value)
            {
                return;
            }
            _currentDropZone = value;
            if (OnDropZoneChanged != null)
            {
                OnDropZoneChanged(_currentDropZone);
            }
        }
    }

    public MonoBehaviour ObjectOwner { get; set; }

    public bool IsObjectIn3DSpace
    {
        get { return _isObjectIn3DSpace; }
        set { _isObjectIn3DSpace = value; }
    }

    public bool IsAvatarIn3DSpace
    {
        get { return _isAvatarIn3DSpace; }
        set { _isAvatarIn3DSpace = value; }
    }

	public GameConstants.DragAndDrop.DnDLayer DragAndDropLayer { get { return _dragAndDropLayer; } }

    public Vector3 Position { get; private set; }

    public ReadonlyProperty<bool> IsDragging
    {
        get { return _isDragging; }
    }

    public CameraVisionTest VisionTest
    {
        set
        {
            // The handler moves from the old test to the new one, so the same handler is never
            // attached twice.
            if (_visionTest == value)
            {
                return;
            }
            UnsubscribeOnCameraVisionTestEvents();
            _visionTest = value;
            SubscribeOnCameraVisionTestEvents();
        }
    }

    public string Id { get { return _id; } set { _id = value; } }

    private readonly Property<bool, IInteractable> _isInteractive;

    public Property<bool, IInteractable> IsInteractive { get { return _isInteractive; } }

    public  DragObjectController()
    {
        // Built here rather than in a field initializer because the property is given this object
        // as its owner.
        _isInteractive = new Property<bool, IInteractable>(this);
    }

    public void ShowAvatar()
    {
        // Passing true re-fetches the avatar from the owner before showing it; with no owner the
        // result is null and nothing is shown.
        if (GetAvatar(true) != null)
        {
            _avatar.SetActive(true);
        }
    }

    public void HideAvatar()
    {
        if (GetAvatar(false) != null)
        {
            _avatar.SetActive(false);
        }
    }

    void Start()
    {
        // The handler is attached before the first Set, so that Set can reach it and subscribe to
        // touch events.
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;

        IsInteractive.Set(true, true);
        Game.Interaction.Register(this);
    }

    void IsInteractive_ValueChanged(bool isInteractive)
    {
        if (isInteractive)
        {
            SubscribeOnTouchEvents();
        }
        else
        {
            // Forced, so input is dropped even in the middle of a drag, and any running drag is
            // then cancelled.
            UnsubscribeOnTouchEvents(true);

            if (_isDragging)
            {
                OnActionCanceled();
            }
        }
    }


    void OnEnable()
    {
        // Enabling and disabling work only through IsInteractive, whose handler subscribes or
        // unsubscribes.
        IsInteractive.Set(true);
    }

    void OnDisable()
    {
        IsInteractive.Set(false);
    }

    void OnDestroy()
    {
        IsInteractive.ValueChanged -= IsInteractive_ValueChanged;

        Game.Interaction.UnRegister(this);
        // Forced so no InputManager handler keeps pointing at this destroyed object.
        UnsubscribeOnTouchEvents(true);
        UnsubscribeOnCameraVisionTestEvents();
    }

    private void SubscribeOnTouchEvents()
    {
        if (!_touchSubscription)
        {
            _touchSubscription = true;
            if (InputManager.Exists)
            {
                InputManager.Instance.OnDragStart += InputManager_OnDragStart;
                InputManager.Instance.OnDragEnd += InputManager_OnDragEnd;
                InputManager.Instance.OnDrag += InputManager_OnDrag;
            }
        }
    }

    private void UnsubscribeOnTouchEvents(bool force = false)
    {
        if (!_touchSubscription)
            return;

        if (InputManager.Exists)
        {
            // Without force, a subscription that exists during a drag is kept, so the drag end
            // still arrives, for example when the object leaves the camera view.
            if (force || !_isDragging)
            {
                _touchSubscription = false;
                InputManager.Instance.OnDragStart -= InputManager_OnDragStart;
                InputManager.Instance.OnDragEnd -= InputManager_OnDragEnd;
                InputManager.Instance.OnDrag -= InputManager_OnDrag;
            }
        }
    }

    private void SubscribeOnCameraVisionTestEvents()
    {
        if (_visionTest != null)
        {
            _visionTest.OnObjectVisibilityChangedEvent += HandleOnObjectVisibilityChangedEvent;
        }
    }

    private void UnsubscribeOnCameraVisionTestEvents()
    {
        if (_visionTest != null)
        {
            _visionTest.OnObjectVisibilityChangedEvent -= HandleOnObjectVisibilityChangedEvent;
        }
    }

    private void InputManager_OnDragStart(Gesture gesture)
    {
        // A second start during a drag, or a start while the object is inactive, disabled or not
        // interactive, is ignored.
        if (_isDragging || !gameObject.activeInHierarchy || !enabled || !IsInteractive.Value)
        {
            return;
        }

		// Тач по UI обрабатывается 2 раза: gesture.UITouch == true и gesture.UITouch == false
		if (_useAdditionalCheckForUITouch && !IsObjectIn3DSpace)
        {
            // Only the UI copy of the touch whose target is this object counts, so the other copy
            // leaves _isTouchInRect false.
            bool isUITouchGesture = false;

            GameObject target = gesture.UITouch ? gesture.Target : null;

            if (target != null && gameObject.Equals(target))
            {
                isUITouchGesture = true;
            }

            _isTouchInRect = IsRectContainTouch(gesture) && isUITouchGesture;
        }
        else
        {
            _isTouchInRect = IsRectContainTouch(gesture);
        }

        // A new gesture resets the offset and the cancel flag left by any earlier drag.
        _startTouchPosition = gesture.Position;
        _startMoveOffset = Vector2.zero;
        _isDragCanceled = false;

        // Other directions wait for OnDrag to show which way the finger moves.
        if (_isTouchInRect && _allowDragDirection == eDirection.Both)
        {
            DelayedDrag();
        }
    }

    private void InputManager_OnDrag(Gesture gesture)
    {
        if (_isTouchInRect && !_isDragCanceled)
        {
            if (_isDragging)
            {
                Vector3 position = gesture.Position;
                Move(position);
            }
            else if (IsRectContainTouch(gesture))
            {
                // This adds the displacement from the start point. For example, a start at
                // (100,100) and a drag at (110,102) give (10,2), which a Horizontal test accepts.
                _startMoveOffset += gesture.Position - _startTouchPosition;
                if (_startMoveOffset != Vector2.zero)
                {
                    // A zero displacement gives no direction to test, so the check is skipped.
                    DelayedDrag();
                }
            }
        }
    }

    private void InputManager_OnDragEnd(Gesture gesture)
    {
        // Runs for every drag end received while subscribed, whether or not this object started a
        // drag.
        _isTouchInRect = false;
        _isDragging.Set(false);
        if (OnDragEnd != null)
        {
            OnDragEnd();
        }
    }

    /// <summary>
    /// During a drag, clearing is deferred to the end of the action; false drops a pending deferred
    /// clear.
    /// </summary>
    public void ClearOnDragEnd(bool isClearNeed = true)
    {
        if (isClearNeed)
        {
            if (_isDragging)
            {
                _clearOnEnd = true;
            }
            else
            {
                ClearDragObject();
            }
        }
        else
        {
            _clearOnEnd = false;
        }
    }

    /// <summary>
    /// Only the owners are dropped; the next GetAvatar call then sets the cached avatar to null
    /// because no owner is left.
    /// </summary>
    private void ClearDragObject()
    {
        _avatarOwner = null;
        ObjectOwner = null;
        _clearOnEnd = false;
    }

    public void SetAvatarOwner(IAvatarOwner owner, bool isAvatarMoving = false)
    {
        _avatarOwner = owner;
        _isAvatarMoving = isAvatarMoving;

        if (_avatarOwner != null)
        {
            // The touch rect takes the owner's view rect once here; it is refreshed later only
            // when isAvatarMoving is true.
            _touchRect = owner.GetViewRect();
        }
    }

    /// <summary>
    /// The avatar is cached and fetched from the owner only when the cache is empty or force is
    /// true.
    /// </summary>
    public GameObject GetAvatar(bool force = false)
    {
        if (_avatarOwner != null)
        {
            if (_avatar == null || force)
            {
                _avatar = _avatarOwner.GetAvatar();
            }
        }
        else
        {
            _avatar = null;
        }

        return _avatar;
    }

    /// <summary>
    /// Ends a drag from outside: returns the avatar to its owner, runs any deferred clear, and
    /// resets the dragging flag.
    /// </summary>
    public void OnActionEnded()
    {
        if (_avatarOwner != null)
        {
            _avatarOwner.OnAvatarReturned();
        }

        if (_clearOnEnd)
        {
            ClearDragObject();
        }

        if (!enabled)
        {
            UnsubscribeOnTouchEvents();
        }

        _isDragging.Set(false);
    }

    /// <summary>
    /// Unlike OnActionEnded, this leaves _isDragging set until the input drag end arrives, and
    /// blocks further moves through _isDragCanceled.
    /// </summary>
    public void OnActionCanceled()
    {
        if (_avatarOwner != null)
        {
            _avatarOwner.OnAvatarReturned();
        }

        if (_clearOnEnd)
        {
            ClearDragObject();
        }

        if (!enabled)
        {
            UnsubscribeOnTouchEvents();
        }

        _isDragCanceled = true;
    }

    private void DelayedDrag()
    {
        // Both, or a zero displacement, always starts the drag. Otherwise the normalized axis must
        // dominate: for example (3,4) normalizes to (0.6,0.8), so Vertical starts and Horizontal
        // does not.
        if (_allowDragDirection == eDirection.Both || 
            _startMoveOffset.normalized == Vector2.zero || 
            (_allowDragDirection == eDirection.Horizontal 
                && Mathf.Abs(_startMoveOffset.normalized.x) > Mathf.Abs(_startMoveOffset.normalized.y)) ||
            (_allowDragDirection == eDirection.Vertical 
                && Mathf.Abs(_startMoveOffset.normalized.y) > Mathf.Abs(_startMoveOffset.normalized.x))
            )
        {
            _isDragging.Set(true);
            // The first move goes to the touch start point, not the current finger position.
            DragAndDropManager.Instance.StartDragging(this);
            Move(_startTouchPosition);
            ShowAvatar();
            if (OnDragStart != null)
            {
                OnDragStart();
            }
        }
        // Reset on both outcomes, so a rejected direction is tested again on the next drag event.
        _startMoveOffset = Vector2.zero;
    }

    private bool IsRectContainTouch(Gesture gesture)
    {
        bool IsRectContainTouch = false;

        if (IsObjectIn3DSpace)
        {
            bool uiTouch = gesture.UITouch;
            // In 3D only a non-UI touch counts, and it must hit this very object.
            GameObject target = uiTouch ? null : gesture.Target;

            if (!uiTouch && target != null)
            {
                IsRectContainTouch = gameObject.Equals(target);
            }
        }
        else
        {
            if (_isAvatarMoving && _avatarOwner != null)
            {
                // A moving avatar's rect is re-read on each test so the touch area follows it.
                _touchRect = _avatarOwner.GetViewRect();
            }
            IsRectContainTouch = _touchRect.Contains(gesture.Position);
        }

        return IsRectContainTouch;
    }

    private void Move(Vector3 position)
    {

        Vector3 worldPosition = position;
        if (IsAvatarIn3DSpace)
        {
            // Projected onto the horizontal XOZ plane, with height forced to zero.
            worldPosition = InputManager.GetPointOnXOZSurface(position);
            worldPosition.y = 0f;
        }
        else
        {
            worldPosition = InputManager.Instance.UICamera.ScreenToWorldPoint(position);
        }

        Position = worldPosition;
        // No forced re-fetch here; the cached avatar is moved when present.
        if (GetAvatar() != null)
        {
            _avatar.transform.position = worldPosition;
        }

        if (OnPositionChange != null)
        {
            OnPositionChange(worldPosition);
        }
    }

    private void HandleOnObjectVisibilityChangedEvent(bool isVisible)
    {
        if (isVisible)
        {
            SubscribeOnTouchEvents();
        }
        else
        {
            // Not forced, so losing visibility during a drag does not cut it off.
            UnsubscribeOnTouchEvents();
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        if (_isAvatarMoving && _avatarOwner != null)
        {
            // This editor drawing also refreshes _touchRect as a side effect.
            _touchRect = _avatarOwner.GetViewRect();
        }

        // The corners are the centre plus or minus half the size. For example, centre (50,50) with
        // size (20,10) gives a top right corner of (60,55).
        Vector3 topRight = _touchRect.center + Vector2.Scale(_touchRect.size / 2, new Vector2(1, 1));
        Vector3 bottomRight = _touchRect.center + Vector2.Scale(_touchRect.size / 2, new Vector2(1, -1));
        Vector3 topLeft = _touchRect.center + Vector2.Scale(_touchRect.size / 2, new Vector3(-1, 1));
        Vector3 bottomLeft = _touchRect.center + Vector2.Scale(_touchRect.size / 2, new Vector3(-1, -1));

        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);
        Gizmos.DrawLine(topLeft, topRight);
    }
}
