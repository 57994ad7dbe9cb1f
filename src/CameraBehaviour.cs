/*
 * Moves this camera over a map: swipes pan it with inertia, pinches change its orthographic size,
 * and LeanTween flights inside coroutines carry it into a building, back out, or onto a human or
 * building. Panning is tracked in screen pixels. _offset accumulates the view's pan, and _border,
 * computed once in Start from the corners of _moveArea, bounds _offset on each axis through
 * ClampPosDiffWithBorders. Flights call BeforeCameraMove first and AfterCameraMove last, so
 * _offset also counts moves that bypass MoveCamera. _currentCoroutine and _animationType hold the
 * tracked flight, and TryStopCurrentMovement cancels it. Touch handlers are attached only while
 * IsInteractive is true, and dragging a human near a screen edge scrolls the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraBehaviour : MonoBehaviour, IHasIdentifier, IInteractable
{
	/// <summary>
	/// Returned as Id.
	/// </summary>
	public string kCameraBehaviourKey = "main_camera";
	
	[SerializeField]
	private float _outsideCameraDistance = 100.0f;
	[SerializeField]
	private float _insideCameraDistance = 40.0f;
	[SerializeField]
	private float _outsideOrthoSize = 15.0f;
	[SerializeField]
	private float _tweenTime = 0.6f;
	[SerializeField]
	private Vector3 _previousOnMapCameraPosition;
	[SerializeField]
	private float _orthoZoomSpeed = 0.02f;
	[SerializeField]
	private float _minOrthoSize = 10.0f;
	[SerializeField]
	private float _maxOrthoSize = 30.0f;
	[SerializeField]
	private float _mouseWheelScale = 20.0f;
	[SerializeField, Range(0.0f, 1.0f)]
	private float _friction;
	/// <summary>
	/// Zoom level chosen by the player. Flights out of a building tween back to it, while the
	/// camera's own size differs inside a building.
	/// </summary>
	private float _cameraOrthographicSize;

	private BuildingPresenter _house;
	private HumanPresenter _human;
	private bool _isCameraDragged;
	private Vector2 _prevPoint;
	private Vector2 _newPoint;
	private Vector3 _cachedScreenToWorldPosition;
	/// <summary>
	/// Current size divided by _outsideOrthoSize. For example, size 30 with _outsideOrthoSize 15
	/// gives 2. Screen deltas are multiplied by it, so _offset and _border stay in pixels at the
	/// reference size.
	/// </summary>
	private float _orthoCoefficient;
	private bool _isZoomEnabled;
	/// <summary>
	/// Handles of tweens still running. While the list is not empty, swipes cannot start a pan, and
	/// TryStopCurrentMovement resyncs _offset before cancelling them.
	/// </summary>
	private List<LTDescr> _tweens = new List<LTDescr>();
	private float _initialNearClippingPlane;
	[SerializeField]
	private Rect _moveArea;

	private Camera _attachedCamera;
	/// <summary>
	/// Largest allowed absolute _offset on each axis: half the move area's on-screen extent minus
	/// half the screen.
	/// </summary>
	private Vector2 _border;
	/// <summary>
	/// Starts as the screen-space center of the move area minus the screen center. Every pan adds
	/// to it.
	/// </summary>
	private Vector2 _offset;
	private Coroutine _currentCoroutine;
	private CameraAnimationType _animationType;
	private bool _isHumanDragged;
	/// <summary>
	/// Width of the edge band that scrolls during a human drag, as a fraction of the screen size.
	/// </summary>
	private float _borderLength = 0.1f;
	private Vector2 _topBorder = Vector2.zero;
	private Vector2 _leftBorder = Vector2.zero;
	private Vector2 _rightBorder = Vector2.zero;
	private Vector2 _bottomBorder = Vector2.zero;
	/// <summary>
	/// Per-event limits on edge-scroll steps.
	/// </summary>
	private float _minDiffValue = -10.0f;
	private float _maxDiffValue = 10.0f;
	private BuildingsCameraData _buildingsCameraData;
	private readonly Property<bool, IInteractable> _isInteractive;

	/// <summary>
	/// The property needs a reference to this instance, which a field initializer cannot use.
	/// </summary>
	public CameraBehaviour()
	{
		_isInteractive = new Property<bool, IInteractable>((IInteractable)this);
	}

	public event System.Action<BuildingPresenter> OnShowInsideTweenCallback;
	public event System.Action<BuildingPresenter> OnShowOutsideTweenCallback;
	public event System.Action<HumanPresenter> OnCenterOnHumanCallback;
	public event System.Action<BuildingPresenter> OnCenterOnBuildingCallback;

	public bool IsLookChangingAnimation
	{
		// True only during flights into or out of a building. It blocks edge drags and
		// TrySetEnableZoom.
		get { return _animationType == CameraAnimationType.ShowOutsideBuilding || _animationType == CameraAnimationType.ShowInsideBuilding; }
	}
	
	public Vector3 PreviousOnMapCameraPosition
	{
		get { return _previousOnMapCameraPosition; }
	}

	public BuildingPresenter FocusedBuilding
	{
		get { return _house; }
	}

	public Rect MoveArea
	{
		get
		{
			// An all-zero rect is replaced by a 0.5 by 0.5 area centered at the origin.
			// SetupBorders reads the field, not this property.
			if (_moveArea == default(Rect))
			{
				_moveArea = new Rect();
				_moveArea.center = Vector2.zero;
				_moveArea.size = new Vector2(0.5f, 0.5f);
			}

			return _moveArea;
		}
	}

	public bool IsCameraOrtographic
	{
		get { return _attachedCamera.orthographic; }
	}

	public float CameraOrthographicSize
	{
		get
		{
			return _cameraOrthographicSize;
		}
		// Does nothing for a perspective camera. The reposition step runs before the field is
		// overwritten because it needs the old size.
		set
		{
			if (_attachedCamera.orthographic)
			{
				UpdateCameraPositionOnOrthoChange(_cameraOrthographicSize, value);
				_cameraOrthographicSize = value;
				_attachedCamera.orthographicSize = _cameraOrthographicSize;
				_orthoCoefficient = _cameraOrthographicSize / _outsideOrthoSize;
			}
		}
	}

	public Property<bool, IInteractable> IsInteractive{ get { return _isInteractive; } }

	public string Id { get { return kCameraBehaviourKey; } }

	/// <summary>
	/// Viewport space spans 0 to 1 on screen, and half a screen of margin is accepted on each side.
	/// A point at viewport (1.3, 0.5) counts as in view, while one at (1.6, 0.5) does not. Depth is
	/// not checked.
	/// </summary>
	public bool IsInView(Vector3 position)
	{
		var camPos = _attachedCamera.WorldToViewportPoint(position);

		float offset = 0.5f;
		if ((camPos.x > -offset && camPos.y > -offset) && (camPos.x < 1 + offset && camPos.y < 1 + offset))
		{
			return true;
		}
		return false;
	}

	public void SetBuildingsCameraData(BuildingsCameraData data)
	{
		_buildingsCameraData = data;
	}

	/// <summary>
	/// The camera is moved to its start position before the size is read. The near plane is cached
	/// so the exit flight can restore it after the inside view changes it.
	/// </summary>
	void Awake()
	{
		_attachedCamera = GetComponent<Camera>();
		GoToNewStartPosition();
		_cameraOrthographicSize = _attachedCamera.orthographicSize;
		_isZoomEnabled = true;
		_initialNearClippingPlane = _attachedCamera.nearClipPlane;
	}

	/// <summary>
	/// The ValueChanged handler attaches the touch handlers. SetupBorders runs here, after Awake
	/// has placed the camera, so the limits come from the start position's projection.
	/// </summary>
	void Start()
	{
		IsInteractive.ValueChanged += IsInteractive_ValueChanged;
		IsInteractive.Set(true, true);
		Game.Interaction.Register(this);
		_orthoCoefficient = 1.0f;
		SetupBorders();
		SubscribeDragAndDrop();
	}

	/// <summary>
	/// Attaches or detaches touch handlers without changing IsInteractive.
	/// </summary>
	public void SetCameraInteractive(bool isInteractive)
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

	private void GoToNewStartPosition()
	{
		transform.position = _previousOnMapCameraPosition;
	}

	/// <summary>
	/// Ignored while any animation runs. The coroutine reads _house, so a building must have been
	/// entered first.
	/// </summary>
	public void ShowOutsideView(System.Action onComplete = null)
	{
		if (_animationType != CameraAnimationType.None)
		{
			return;
		}

		TryStopCurrentMovement();
		_animationType = CameraAnimationType.ShowOutsideBuilding;
		_currentCoroutine = StartCoroutine(ShowOutsideView_Async(onComplete));
	}

	/// <summary>
	/// _house is assigned before the comparison, so repeating the same house does nothing. Unlike
	/// ShowOutsideView, this ignores _animationType and interrupts any running flight. house must
	/// not be null.
	/// </summary>
	public void ShowInsideView(BuildingPresenter house)
	{
		var prevHouse = _house;
		_house = house;
		if (!house.Equals(prevHouse))
		{
			SetEnableZoom(false);
			TryStopCurrentMovement();
			_animationType = CameraAnimationType.ShowInsideBuilding;
			_currentCoroutine = StartCoroutine(ShowInsideView_Async());
		}
	}

	/// <summary>
	/// While _human is set, Update skips inertia. CenterOnHuman_Async clears it when the flight
	/// ends.
	/// </summary>
	public void CenterOnHuman(IHuman human)
	{
		if (_animationType != CameraAnimationType.None)
		{
			return;
		}

		_human = human.GetPresenter();
		TryStopCurrentMovement();
		_animationType = CameraAnimationType.CenterOnHuman;
		_currentCoroutine = StartCoroutine(CenterOnHuman_Async());
	}

	/// <summary>
	/// Does not check _animationType, so it can interrupt another flight.
	/// </summary>
	public void CenterOnBuilding(BuildingPresenter building)
	{
		if (!building.Equals(_house))
		{
			_animationType = CameraAnimationType.CenterOnBuilding;
			TryStopCurrentMovement();
			_currentCoroutine = StartCoroutine(CenterOnBuilding_Async(building));
		}
	}

	/// <summary>
	/// Only stores the rect. _border and _offset are not recomputed here.
	/// </summary>
	public void UpdateMoveZone(Rect rect)
	{
		if (_moveArea.center == rect.center && _moveArea.size == rect.size)
			return;

		_moveArea = rect;
	}

    /// <summary>
    /// Maps 0..1 onto the size range. For example, 0.5 gives 10 + 20 × 0.5 = 20.
    /// </summary>
    public void SetZoom(float value)
    {
        var clamped = Mathf.Clamp01(value);
        CameraOrthographicSize = _minOrthoSize + (_maxOrthoSize - _minOrthoSize) * clamped;
    }

	private void SubscribeOnTouchEvents()
	{
		// Detaching first keeps repeated calls from attaching each handler twice.
		UnsubscribeOnTouchEvents();
		InputSystem.InputManager.Instance.OnSwipeStart += HandleOnSwipeStart;
		InputSystem.InputManager.Instance.OnSwipe += HandleOnSwipe;
		InputSystem.InputManager.Instance.OnSwipeEnd += HandleOnSwipeEnd;
		InputSystem.InputManager.Instance.OnPinch += HandleOnPinch;
		InputSystem.InputManager.Instance.OnDrag += InputManager_Instance_OnDrag;
	}

	private void SubscribeDragAndDrop()
	{
		MonoSingleton<DragAndDropManager>.Instance.OnStartDrag += DragAndDropManager_Instance_OnStartDrag;
		MonoSingleton<DragAndDropManager>.Instance.OnEndDrag += DragAndDropManager_Instance_OnEndDrag;
	}

	private void UnsubscribeDragAndDrop()
	{
		if (MonoSingleton<DragAndDropManager>.Exists)
		{
			MonoSingleton<DragAndDropManager>.Instance.OnStartDrag -= DragAndDropManager_Instance_OnStartDrag;
			MonoSingleton<DragAndDropManager>.Instance.OnEndDrag -= DragAndDropManager_Instance_OnEndDrag;
		}
	}

	private void UnsubscribeOnTouchEvents()
	{
		if (InputSystem.InputManager.Exists)
		{
			InputSystem.InputManager.Instance.OnSwipeStart -= HandleOnSwipeStart;
			InputSystem.InputManager.Instance.OnSwipe -= HandleOnSwipe;
			InputSystem.InputManager.Instance.OnSwipeEnd -= HandleOnSwipeEnd;
			InputSystem.InputManager.Instance.OnPinch -= HandleOnPinch;
			InputSystem.InputManager.Instance.OnDrag -= InputManager_Instance_OnDrag;
		}
	}

	void OnDestroy()
	{
		IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
		Game.Interaction.UnRegister(this);
		UnsubscribeOnTouchEvents();
		UnsubscribeDragAndDrop();
	}

	private void SetupBorders()
	{
		_offset = Vector2.zero;
		_border = Vector2.zero;

		// The four corners of _moveArea are placed on the y = 0 ground plane and projected to
		// screen. Their bounding box gives the area's on-screen extent.
		Vector3 minmin = new Vector3(_moveArea.min.x, 0.0f, _moveArea.min.y);
		Vector2 minminScreen = _attachedCamera.WorldToScreenPoint(minmin);

		Vector3 minmax = new Vector3(_moveArea.min.x, 0.0f, _moveArea.max.y);
		Vector2 minmaxScreen = _attachedCamera.WorldToScreenPoint(minmax);

		Vector3 maxmax = new Vector3(_moveArea.max.x, 0.0f, _moveArea.max.y);
		Vector2 maxmaxScreen = _attachedCamera.WorldToScreenPoint(maxmax);

		Vector3 maxmin = new Vector3(_moveArea.max.x, 0.0f, _moveArea.min.y);
		Vector2 maxminScreen = _attachedCamera.WorldToScreenPoint(maxmin);

		float minX = Mathf.Min(Mathf.Min(minminScreen.x, minmaxScreen.x), Mathf.Min(maxmaxScreen.x, maxminScreen.x));
		float maxX = Mathf.Max(Mathf.Max(minminScreen.x, minmaxScreen.x), Mathf.Max(maxmaxScreen.x, maxminScreen.x));

		float minY = Mathf.Min(Mathf.Min(minminScreen.y, minmaxScreen.y), Mathf.Min(maxmaxScreen.y, maxminScreen.y));
		float maxY = Mathf.Max(Mathf.Max(minminScreen.y, minmaxScreen.y), Mathf.Max(maxmaxScreen.y, maxminScreen.y));

		// For example, an area 3000 px wide on a 1920 px screen gives 1500 − 960 = 540, so the
		// view may pan 540 px either way. An area narrower than the screen gives a negative value.
		_border.x = Mathf.Abs((maxX - minX) / 2) - Screen.width / 2.0f;
		_border.y = Mathf.Abs((maxY - minY) / 2) - Screen.height / 2.0f;

		Vector2 cameraPos = new Vector2(minX + _border.x + Screen.width / 2.0f, minY + _border.y + Screen.height / 2.0f);
		Vector2 screenCenter = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
		_offset.x = cameraPos.x - screenCenter.x;
		_offset.y = cameraPos.y - screenCenter.y;
	}

	/// <summary>
	/// Samples the ground under screen point (0,0) at the new size and at the old size. Both points
	/// are converted back to screen at _outsideOrthoSize, so the shift is in the same units as
	/// _border and _offset.
	/// </summary>
	private void UpdateCameraPositionOnOrthoChange(float prevOrthoSize, float newOrthoSize)
	{
		float cachedSize = _attachedCamera.orthographicSize;
		_attachedCamera.orthographicSize = newOrthoSize;

		Vector2 centerScreenPos = Vector2.zero;
		Vector3 prevGlobalPos = InputSystem.InputManager.GetPointOnXOZSurface(centerScreenPos);
		_attachedCamera.orthographicSize = prevOrthoSize;
		Vector3 nextGlobalPos = InputSystem.InputManager.GetPointOnXOZSurface(centerScreenPos);
		_attachedCamera.orthographicSize = _outsideOrthoSize;
		Vector2 screenPrevPos = _attachedCamera.WorldToScreenPoint(prevGlobalPos);
		Vector2 screenNextPos = _attachedCamera.WorldToScreenPoint(nextGlobalPos);
		Vector2 posDiff = screenPrevPos - screenNextPos;
		Vector2 posDiff2 = screenNextPos - screenPrevPos;

		// The pan limit moves by the corner's shift.
		_border += posDiff;

		var clampedDiff = ClampPosDiffWithBorders(posDiff);
		var clampedDiff2 = ClampPosDiffWithBorders(posDiff2);

		// When clamping would cut either direction of the shift, the camera is moved by the shift
		// of the opposite sign.
		if (posDiff != clampedDiff)
		{
			MoveCamera(posDiff2);
		}

		if (posDiff2 != clampedDiff2)
		{
			MoveCamera(posDiff);
		}

		// Restores the size the caller had set.
		_attachedCamera.orthographicSize = cachedSize;
	}

	private void HandleOnSwipeStart(InputSystem.Gesture gesture)
	{
		// Touches on UI or on world-space UI objects must not pan the map.
		if (gesture.UITouch)
		{
			return;
		}

		GameObject go = gesture.Target;
		if (go != null && go.CompareTag("WorldspaceUI"))
		{
			return;
		}

		// Panning starts only on the map (no focused building) and when no flight tween is
		// running.
		if (_house == null && _tweens.Count == 0)
		{
			_prevPoint = _newPoint = gesture.Position;
			_isCameraDragged = true;
		}
	}

	private void HandleOnSwipe(InputSystem.Gesture gesture)
	{
		if (_isCameraDragged && gesture.Type == InputSystem.GestureType.Swipe)
		{
			_prevPoint = _newPoint;
			_newPoint = gesture.Position;

			// Each event moves the camera by the delta since the last event. MoveCamera divides
			// _orthoCoefficient back out.
			Vector2 posDiff = _newPoint - _prevPoint;
			posDiff *= _orthoCoefficient;
			MoveCamera(posDiff);
		}
	}

	private void HandleOnSwipeEnd(InputSystem.Gesture gesture)
	{
		if(_isCameraDragged)
		{
			// Both points are set to the release position, so the difference is zero before
			// clamping.
			_prevPoint = gesture.Position;
			_newPoint = _prevPoint;
			Vector2 posDiff = _newPoint - _prevPoint;
			posDiff *= _orthoCoefficient;
			MoveCamera(posDiff);
		}
		else
		{
			// No drag was active, so the points are zeroed and Update has no glide to run.
			_prevPoint = _newPoint = Vector2.zero;
		}

		_isCameraDragged = false;
	}

	private void HandleOnPinch(InputSystem.Gesture gesture)
    {
		if (!_isZoomEnabled || gesture.UITouch)
			return;

        // The sign of MoveDistance sets the direction. For example, 100 × 0.02 adds 2 units, and
        // the result is clamped to the range 10..30. The setter also compensates the position.
        float dir = gesture.MoveDistance;

        if (_attachedCamera.orthographic && dir != 0.0f)
        {
            var prevValue = CameraOrthographicSize;
            prevValue += dir * _orthoZoomSpeed;
            CameraOrthographicSize = Mathf.Clamp(prevValue, _minOrthoSize, _maxOrthoSize);
        }
    }

	/// <summary>
	/// Records the ground point under the screen center at the reference size, so AfterCameraMove
	/// can measure how far a flight moved it on screen.
	/// </summary>
	private void BeforeCameraMove()
	{
		float cachedSize = _attachedCamera.orthographicSize;
		_attachedCamera.orthographicSize = _outsideOrthoSize;
		Vector2 screenPos = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
		_cachedScreenToWorldPosition = InputSystem.InputManager.GetPointOnXOZSurface(screenPos);
		_attachedCamera.orthographicSize = cachedSize;
	}

	private void AfterCameraMove()
	{
		float cachedSize = _attachedCamera.orthographicSize;
		_attachedCamera.orthographicSize = _outsideOrthoSize;
		Vector2 screenPos = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
		Vector2 result = _attachedCamera.WorldToScreenPoint(_cachedScreenToWorldPosition);
		// For example, if the recorded point now sits 200 px right of center, _offset.x grows by
		// 200, limited by the clamp.
		Vector2 offset = result - screenPos;

		offset = ClampPosDiffWithBorders(offset);

		_offset += offset;
		_attachedCamera.orthographicSize = cachedSize;
	}

	void Update()
	{
		// Focusing on a building or human zeroes both points, which cancels any glide.
		if (_house != null || _human != null)
		{
			_prevPoint = _newPoint = Vector2.zero;
			return;
		}

		if (!_isCameraDragged)
		{
			Vector2 posDiff = _newPoint - _prevPoint;
			posDiff *= _orthoCoefficient;
			// The gap between the points shrinks by (1 − _friction) each frame. With friction 0.1,
			// a 10 px gap becomes 9, then 8.1. Motion stops once the squared length is below
			// Epsilon squared.
			posDiff *= 1.0f - _friction;
			_newPoint = _prevPoint + posDiff / _orthoCoefficient;
			if (posDiff.sqrMagnitude > Mathf.Epsilon * Mathf.Epsilon)
			{
				posDiff = _newPoint - _prevPoint;
				posDiff *= _orthoCoefficient;
				MoveCamera(posDiff);
			}
		}
	}

	private bool MoveCamera(Vector2 posDiff)
	{
		posDiff = ClampPosDiffWithBorders(posDiff);
		// When nothing is clamped, _newPoint ends up at the finger's screen position.
		_newPoint = _prevPoint + posDiff / _orthoCoefficient;
		_offset += posDiff;

		Vector3 prevGlobalPos = InputSystem.InputManager.GetPointOnXOZSurface(_prevPoint);
		Vector3 newGlobalPos = InputSystem.InputManager.GetPointOnXOZSurface(_newPoint);
		Vector3 diff = prevGlobalPos - newGlobalPos;
		// Shifts the camera by the ground distance between the two screen points, so the ground
		// under the finger follows it.
		transform.position += diff;

		if (prevGlobalPos.Equals(newGlobalPos))
		{
			return false;
		}

		return true;
	}

	private Vector2 ClampPosDiffWithBorders(Vector2 posDiff)
	{
		// Cuts the delta by any amount that would push |_offset| past _border. For example, with
		// border 540, offset 500 and delta +60: temp is −20, so the delta becomes 40 and the
		// offset lands on 540.
		float tempX = _border.x - Mathf.Abs(_offset.x + posDiff.x);
		posDiff.x = tempX > 0 ? posDiff.x : posDiff.x + tempX * Mathf.Sign(posDiff.x);

		float tempY = _border.y - Mathf.Abs(_offset.y + posDiff.y);
		posDiff.y = tempY > 0 ? posDiff.y : posDiff.y + tempY * Mathf.Sign(posDiff.y);

		return posDiff;
	}

	private IEnumerator ShowOutsideView_Async(System.Action onComplete = null)
	{
		SetCameraInteractive(false);

		var cameraCenter = _house.CenterViewPoint;
		var leftHouse = _house;
		// Clearing _house first lets Update and swipes treat the camera as back on the map.
		_house = null;

		BeforeCameraMove();

		// Target is the building center, pulled back along the view direction by
		// _outsideCameraDistance. Size returns to the player's zoom.
		var newCamPosition = cameraCenter - Camera.main.transform.forward * _outsideCameraDistance;
		var moveTween = LeanTween.move(Camera.main.gameObject, newCamPosition, _tweenTime);
		moveTween.setEase(LeanTweenType.easeOutCubic);

		var from = Camera.main.orthographicSize;
		var scaleTween = LeanTween.value(Camera.main.gameObject, UpdateCameraSize, from, _cameraOrthographicSize, _tweenTime);
		scaleTween.setEase(LeanTweenType.easeOutCubic);

		_tweens.Add(moveTween);
		_tweens.Add(scaleTween);

		yield return new WaitForSeconds(_tweenTime);

		_tweens.Remove(moveTween);
		_tweens.Remove(scaleTween);

		// Undoes the −20 near plane set by the inside view.
		_attachedCamera.nearClipPlane = _initialNearClippingPlane;

		AfterCameraMove();

		_animationType = CameraAnimationType.None;

		if (OnShowOutsideTweenCallback != null)
			OnShowOutsideTweenCallback(leftHouse);

		SetEnableZoom(true);

		// Touch input is turned back on one frame later and follows the controller's interactive
		// flag.
		yield return null;
		SetCameraInteractive(Game.Controller.IsInteractive.Value);

		if (onComplete != null)
			onComplete();
	}

	private IEnumerator ShowInsideView_Async()
	{
		SetCameraInteractive(false);

		BeforeCameraMove();
		
		var newCamPosition = _house.CenterViewPoint - Camera.main.transform.forward * _insideCameraDistance;
		_previousOnMapCameraPosition = _house.CenterViewPoint;
		var moveTween = LeanTween.move(Camera.main.gameObject, newCamPosition, _tweenTime);
		moveTween.setEase(LeanTweenType.easeOutCubic);

		var from = Camera.main.orthographicSize;
		// Needs SetBuildingsCameraData first. The target size is looked up by the building type's
		// size.
		var to = _buildingsCameraData.InsideOrthoSize[_house.Controller.Type.Size];
		var scaleTween = LeanTween.value(Camera.main.gameObject, UpdateCameraSize, from, to, _tweenTime);
		scaleTween.setEase(LeanTweenType.easeOutCubic);

		_tweens.Add(moveTween);
		_tweens.Add(scaleTween);

		yield return new WaitForSeconds(_tweenTime);

		_animationType = CameraAnimationType.None;

		_tweens.Remove(moveTween);
		_tweens.Remove(scaleTween);

		// A negative near plane on an orthographic camera also draws geometry behind the camera's
		// position.
		_attachedCamera.nearClipPlane = -20.0f;

		AfterCameraMove();

		if (OnShowInsideTweenCallback != null)
			OnShowInsideTweenCallback(_house);

		yield return null;
		SetCameraInteractive(Game.Controller.IsInteractive.Value);
	}

	private IEnumerator CenterOnHuman_Async()
    {
		// Runs the shared flight to completion before the callback fires.
		yield return StartCoroutine(CenterOnObject_Async(_human.transform.position));

		if (OnCenterOnHumanCallback != null)
			OnCenterOnHumanCallback(_human);

		// Clearing _human lets Update run inertia again.
		_human = null;
		_animationType = CameraAnimationType.None;

		yield return null;
    }

	private IEnumerator CenterOnBuilding_Async(BuildingPresenter buiding)
	{
		yield return StartCoroutine(CenterOnObject_Async(buiding.CenterViewPoint));

		if (OnCenterOnBuildingCallback != null)
			OnCenterOnBuildingCallback(buiding);

		_animationType = CameraAnimationType.None;

		yield return null;
	}

	private IEnumerator CenterOnObject_Async(Vector3 pos)
	{
		BeforeCameraMove();

		SetEnableZoom(true);
		// Any focused building is dropped, so the camera is treated as on the map.
		_house = null;

		var newCamPosition = pos - Camera.main.transform.forward * _outsideCameraDistance;
		var moveTween = LeanTween.move(Camera.main.gameObject, newCamPosition, _tweenTime);
		moveTween.setEase(LeanTweenType.easeOutCubic);

		var from = Camera.main.orthographicSize;
		var scaleTween = LeanTween.value(Camera.main.gameObject, UpdateCameraSize, from, _cameraOrthographicSize, _tweenTime);
		scaleTween.setEase(LeanTweenType.easeOutCubic);

		_tweens.Add(moveTween);
		_tweens.Add(scaleTween);

		yield return new WaitForSeconds(_tweenTime);

		_tweens.Remove(moveTween);
		_tweens.Remove(scaleTween);

		AfterCameraMove();
	}

	private IEnumerator ZoomInOut_Async(float value)
    {
		var clamped = Mathf.Clamp01(value);

		// Converts the current size to a 0..1 fraction. For example, size 20 gives 0.5. Each tween
		// step then goes through SetZoom and the setter.
		float fromValue = (CameraOrthographicSize - _minOrthoSize) / (_maxOrthoSize - _minOrthoSize);

		var zoomTween = LeanTween.value(Camera.main.gameObject, SetZoom, fromValue, clamped, _tweenTime);
		zoomTween.setEase(LeanTweenType.easeOutCubic);
		_tweens.Add(zoomTween);

		yield return new WaitForSeconds(_tweenTime);

		_tweens.Remove(zoomTween);
	}


	/// <summary>
	/// Writes the camera directly, bypassing the property, so _cameraOrthographicSize keeps the
	/// player's zoom.
	/// </summary>
	private void UpdateCameraSize(float cameraSize)
    {
		Camera.main.orthographicSize = cameraSize;
    }

	private void TryStopCurrentMovement()
	{
		if (_currentCoroutine != null)
		{
			StopCoroutine(_currentCoroutine);

			// If tweens stopped mid-flight, _offset is brought up to date for the partial move
			// before they are cancelled.
			if (_tweens.Count > 0)
			{
				AfterCameraMove();
			}

			foreach (var tween in _tweens)
			{
				tween.cancel();
			}
			_tweens.Clear();
		}
	}

	public void TrySetEnableZoom(bool isEnable)
    {
		if (isEnable)
        {
			// Zoom can be enabled only in the city's outside look and outside a look-change
			// flight. Disabling always applies.
			if (Game.Controller.City.Look.Value == GameConstants.CityConstants.CityLook.Outside && !IsLookChangingAnimation)
				SetEnableZoom(isEnable);
			else
				return;
        }
		else
			SetEnableZoom(isEnable);
	}

	private void SetEnableZoom(bool isEnable)
    {
		_isZoomEnabled = isEnable;
    }

	private void InputManager_Instance_OnDrag(InputSystem.Gesture gesture)
	{
		if (_house != null && _house.Controller.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside)
			return;

		if (IsLookChangingAnimation)
			return;

		// While a human is dragged, a finger inside the edge band scrolls the camera.
		if (_isHumanDragged)
		{
			Vector2 markerPos = Vector2.zero;
			if (CheckBorderOut(gesture.Position, out markerPos))
				MoveCamera(markerPos);
		}
	}
	
	private void DragAndDropManager_Instance_OnStartDrag(DragObjectController obj)
	{
		HumanPresenter humanPresenter;
		humanPresenter = obj.GetComponentInParent<HumanPresenter>();
		if (humanPresenter != null)
		{
			if (!_isHumanDragged)
			{
				// Bands are recomputed from the current screen size on every human drag.
				CalculateBorders();

				if (IsLookChangingAnimation)
					return;

				_isHumanDragged = true;

				if (_house != null)
				{
					if (_house.Controller.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside)
						return;
				}

				// Dragging a human on the map zooms fully out, to _maxOrthoSize.
				StartCoroutine(ZoomInOut_Async(1f));
			}
		}
	}
	
	private void DragAndDropManager_Instance_OnEndDrag(DragObjectController obj)
	{
		HumanPresenter humanPresenter;
		humanPresenter = obj.GetComponentInParent<HumanPresenter>();
		if (humanPresenter != null)
		{
			if (_isHumanDragged)
			{
				_isHumanDragged = false;
			}
		}
	}

	private bool CheckBorderOut(Vector2 currentPos, out Vector2 markerPos)
	{
		bool res = false;
		markerPos = Vector2.zero;

		// Top takes priority over bottom, and right over left.
		if (currentPos.y > _topBorder.y)
		{
			markerPos.y += _topBorder.y - currentPos.y;
			res = true;
		}
		else if (currentPos.y < _bottomBorder.y)
		{
			markerPos.y += _bottomBorder.y - currentPos.y;
			res = true;
		}

		if (currentPos.x > _rightBorder.x)
		{
			markerPos.x += _rightBorder.x - currentPos.x;
			res = true;
		}
		else if (currentPos.x < _leftBorder.x)
		{
			markerPos.x += _leftBorder.x - currentPos.x;
			res = true;
		}

		// For example, on a 1000 px screen the top line is at 900. A finger at 950 gives −50,
		// scaled to −5, then clamped to ±10.
		if (res)
			markerPos = markerPos * 0.1f;

		markerPos.x = Mathf.Clamp(markerPos.x, _minDiffValue, _maxDiffValue);
		markerPos.y = Mathf.Clamp(markerPos.y, _minDiffValue, _maxDiffValue);

		return res;
	}
	private void CalculateBorders()
	{
		_topBorder = new Vector2(0, Screen.height - Screen.height * _borderLength);
		_bottomBorder = new Vector2(0, Screen.height * _borderLength);
		_leftBorder = new Vector2(Screen.width * _borderLength, 0);
		_rightBorder = new Vector2(Screen.width - Screen.width * _borderLength, 0);
	}
}
