/*
 * Turns raw touch start, move and end callbacks from an InputHandler into gestures and re-raises
 * them as public events. Init must run first: it creates the shared InputState, subscribes to the
 * handler, builds one recognizer per GestureType and wires each recognizer's events to the private
 * forwarders. While fingers move, pinch, swipe and drag are tried in that order, and the first
 * match becomes the single ActiveGesture; later moves update it, and it finishes when a finger
 * lifts or a new finger touches down. Taps are recognized on release, and a simple tap is held
 * back for 0.2 seconds as the DelayedGesture so that a second release can turn it into a double
 * tap. Static helpers cast rays from the main camera to find the ground-plane point or the objects
 * under a touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
	public class InputManager : MonoSingleton<InputManager>
	{
		private InputHandler _inputHandler;
		private InputState _inputState;
		private SimpleTapGestureRecognizer _simpleTapRecognizer;
		private DoubleTapGestureRecognizer _doubleTapRecognizer;
		private SwipeGestureRecognizer _swipeGestureRecognizer;
		private DragGestureRecognizer _dragGestureRecognizer;
		private PinchGestureRecognizer _pinchGestureRecognizer;
		/// <summary>
		/// Maps each GestureType to its recognizer so that start, update, finish and the delayed
		/// tap can dispatch by gesture.Type; Init fills it with Add, so running Init twice throws
		/// on the duplicate keys.
		/// </summary>
		private Dictionary<GestureType, GestureRecognizer> _gestureRecognizers = new Dictionary<GestureType, GestureRecognizer>();
		/// <summary>
		/// Handle of the pending delayed simple tap, kept so that a following release can stop the
		/// timer before it fires.
		/// </summary>
		private Coroutine _simpleTapCoroutine;

		/// <summary>
		/// Maximum ray distance used by both touched-object lookups.
		/// </summary>
		private const float _raycastLength = 1000f;

		public delegate void GestureHandler(Gesture gesture);

		public event GestureHandler OnSimpleTap;
		public event GestureHandler OnDoubleTap;
		public event GestureHandler OnSwipeStart;
		public event GestureHandler OnSwipe;
		public event GestureHandler OnSwipeEnd;
		public event GestureHandler OnDragStart;
		public event GestureHandler OnDrag;
		public event GestureHandler OnDragEnd;
		public event GestureHandler OnPinchStart;
		public event GestureHandler OnPinch;
		public event GestureHandler OnPinchEnd;

		private Camera _uiCamera;
		public Camera UICamera
		{
			get
			{
				// The camera is looked up by tag once and then cached; Unity's overloaded ==
				// treats a destroyed camera as null, so the lookup runs again after the camera is
				// destroyed.
				if (_uiCamera == null)
				{
					_uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
				}

				return _uiCamera;
			}
		}

		private Camera _mainCamera;
		public Camera MainCamera
		{
			get
			{
				if (_mainCamera == null)
				{
					GameObject cameraGO = GameObject.FindGameObjectWithTag("MainCamera");
					// When no object is tagged MainCamera, the property returns null and tries the
					// lookup again on the next access.
					if (cameraGO != null)
					{
						_mainCamera = cameraGO.GetComponent<Camera>();
					}
				}

				return _mainCamera;
			}
		}

		public override void Init()
		{
			base.Init();

			_inputState = new InputState();
			_inputHandler = InputHandler.GetInputHandler(gameObject);
			_inputHandler.OnTouchStart += _inputHandler_OnTouchStart;
			_inputHandler.OnTouch += _inputHandler_OnTouch;
			_inputHandler.OnTouchEnd += _inputHandler_OnTouchEnd;

			// The recognizers capture Camera.main as it is at Init time, not the lazily cached
			// MainCamera; the pinch recognizer gets no camera at all.
			_simpleTapRecognizer = new SimpleTapGestureRecognizer(Camera.main);
			_doubleTapRecognizer = new DoubleTapGestureRecognizer(Camera.main);

			_simpleTapRecognizer.OnGesture += SimpleTap_OnGesture;
			_doubleTapRecognizer.OnGesture += DoubleTap_OnGesture;

			_swipeGestureRecognizer = new SwipeGestureRecognizer(Camera.main);
			_swipeGestureRecognizer.OnGestureStart += Swipe_OnGestureStart;
			_swipeGestureRecognizer.OnGesture += Swipe_OnGesture;
			_swipeGestureRecognizer.OnGestureEnd += Swipe_OnGestureEnd;

			_dragGestureRecognizer = new DragGestureRecognizer(Camera.main);
			_dragGestureRecognizer.OnGestureStart += Drag_OnGestureStart;
			_dragGestureRecognizer.OnGesture += Drag_OnGesture;
			_dragGestureRecognizer.OnGestureEnd += Drag_OnGestureEnd;

			_pinchGestureRecognizer = new PinchGestureRecognizer();
			_pinchGestureRecognizer.OnGestureStart += Pinch_OnGestureStart;
			_pinchGestureRecognizer.OnGesture += Pinch_OnGesture;
			_pinchGestureRecognizer.OnGestureEnd += Pinch_OnGestureEnd;
			
			_gestureRecognizers.Add(GestureType.SimpleTap, _simpleTapRecognizer);
			_gestureRecognizers.Add(GestureType.DoubleTap, _doubleTapRecognizer);
			_gestureRecognizers.Add(GestureType.Swipe, _swipeGestureRecognizer);
			_gestureRecognizers.Add(GestureType.Drag, _dragGestureRecognizer);
			_gestureRecognizers.Add(GestureType.Pinch, _pinchGestureRecognizer);
			
		}
		
		/// <summary>
		/// Enable and Disable only set the handler component's enabled flag; any running gesture,
		/// delayed tap or tracked touch is left as it is. Both require Init to have created
		/// _inputHandler.
		/// </summary>
		public void Enable()
		{
			_inputHandler.enabled = true;
		}

		public void Disable()
		{
			_inputHandler.enabled = false;
		}

		public void SubscribeOnKey(KeyCode keyCode, InputHandler.ButtonEventHandler callback)
		{
			_inputHandler.SubscribeOnKeyReleased(keyCode, callback);
		}

		public void UnsubscribeFromKey(KeyCode keyCode, InputHandler.ButtonEventHandler callback)
		{
			_inputHandler.UnsubscribeFromKey(keyCode, callback);
		}

		/// <summary>
		/// Calculates 3d touch position
		/// </summary>
		/// <param name="position">2D screen position of the touch</param>
		/// <returns>3D touch position</returns>
		public static Vector3 GetPointOnXOZSurface(Vector3 position)
		{
			if (Camera.main == null)
			{
				return Vector3.zero;
			}

			Ray ray = Camera.main.ScreenPointToRay(position);
			Vector3 p1 = ray.origin;
			Vector3 p2 = ray.origin + ray.direction;
			float dx = p2.x - p1.x;
			float dy = p2.y - p1.y;
			float dz = p2.z - p1.z;
			float k = p1.y / (p1.y - p2.y);

			Vector3 result = Vector3.zero;
			result.x = p1.x + dx * k;
			result.y = p1.y + dy * k;
			result.z = p1.z + dz * k;
			return result;
		}

		/// <summary>
		/// Returns the GameObject of the first collider hit within 1000 units on the layerMask
		/// bits, for example 1 &lt;&lt; 8 for layer 8. It returns null when there is no main
		/// camera, no gesture or no hit.
		/// </summary>
		public static GameObject GetTouchedObjectForLayer(Gesture gesture, int layerMask)
		{
			if (Camera.main == null || gesture == null)
			{
				return null;
			}

			GameObject result = null;
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			if (Physics.Raycast(ray, out hit, _raycastLength, layerMask))
			{
				result = hit.collider.gameObject;
			}

			return result;
		}

		public static GameObject[] GetTouchedObjectsForLayer(Gesture gesture, int layerMask)
		{
			if (Camera.main == null)
			{
				return new GameObject[0];
			}

			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			RaycastHit[] hits = Physics.RaycastAll(ray, _raycastLength, layerMask);
			GameObject[] result = new GameObject[hits.Length];
			// RaycastAll gives no order, so an exchange sort puts the hits nearest first. For
			// example, distances 5, 2, 9 swap to 2, 5, 9 on the first pass and stay that way.
			for (int i = 0; i < hits.Length - 1; ++i)
			{
				for (int j = i + 1; j < hits.Length; ++j)
				{
					if (hits[j].distance < hits[i].distance)
					{
						RaycastHit buff = hits[i];
						hits[i] = hits[j];
						hits[j] = buff;
					}
				}
			}

			for (int i = 0; i < hits.Length; ++i)
			{
				result[i] = hits[i].collider.gameObject;
			}

			return result;
		}

		private TouchTrackingInfo GetTouchTrackingInfo(TouchInfo touchInfo)
		{
			// activeTouches might already contain info about this touch
			// if it is not the first input module calls (which process gestures)
			TouchTrackingInfo result = null;
			if (_inputState.ActiveTouches.ContainsKey(touchInfo.FingerId))
			{
				result = _inputState.ActiveTouches[touchInfo.FingerId];
			}
			else
			{
				// then this info has not been initialized yet
				_inputHandler_OnTouchStart(touchInfo);
				result = _inputState.ActiveTouches[touchInfo.FingerId];
			}

			return result;
		}

		private void _inputHandler_OnTouchStart(TouchInfo touchInfo)
		{
			// This replaces any existing record for the same finger id with a fresh one whose
			// TouchTime is 0.
			_inputState.ActiveTouches[touchInfo.FingerId] = new TouchTrackingInfo()
			{
				TouchTime = 0,
				Touch = touchInfo
			};

			GameObject uiObject;
			if (IsUITouch(touchInfo, out uiObject))
			{
				_inputState.ActiveTouches[touchInfo.FingerId].UITouch = true;
				_inputState.ActiveTouches[touchInfo.FingerId].UItarget = uiObject;
			}

			// A new finger touching down always ends a running swipe, drag or pinch, so a second
			// finger starts from a clean state.
			if (_inputState.ActiveGesture != null)
			{
				FinishGesture(_inputState.ActiveGesture);
				_inputState.ActiveGesture = null;
			}
		}

		private void _inputHandler_OnTouch(TouchInfo touchInfo)
		{
			TouchTrackingInfo activeTouchInfo = GetTouchTrackingInfo(touchInfo);
			// The accumulated time and movement stay on the finger's record, which is where the
			// recognizers find them in _inputState.
			activeTouchInfo.TouchTime += touchInfo.TimeDelta;
			activeTouchInfo.SumDeltaPosition += touchInfo.DeltaPosition;

			if (_inputState.ActiveGesture != null)
			{
				UpdateGesture(_inputState.ActiveGesture);
			}
			else
			{
				Gesture activeGesture;
				// priority on recognizing pinch
				if (_pinchGestureRecognizer.TryRecognize(_inputState, out activeGesture) ||
					_swipeGestureRecognizer.TryRecognize(_inputState, out activeGesture) ||
					_dragGestureRecognizer.TryRecognize(_inputState, out activeGesture))
				{
					// The UI flag and target are copied from the finger whose move triggered
					// recognition, not from every finger in the gesture.
					if (activeTouchInfo.UITouch)
					{
						activeGesture.UITouch = activeTouchInfo.UITouch;
						activeGesture.Target = activeTouchInfo.UItarget;
					}

					_inputState.ActiveGesture = activeGesture;
					StartGesture(activeGesture);
				}
			}
		}

		private void _inputHandler_OnTouchEnd(TouchInfo touchInfo)
		{
			TouchTrackingInfo activeTouchInfo = GetTouchTrackingInfo(touchInfo);
			// Any lifted finger finishes the active gesture. Otherwise, if this finger was flagged
			// as used in a gesture, the flags on all tracked fingers are cleared and no tap is
			// recognized. Only a free finger reaches the tap logic.
			if (_inputState.ActiveGesture != null)
			{
				FinishGesture(_inputState.ActiveGesture);
				_inputState.ActiveGesture = null;
			}
			else if (_inputState.ActiveTouches[touchInfo.FingerId].UsedInGesture)
			{
				foreach (KeyValuePair<int, TouchTrackingInfo> item in _inputState.ActiveTouches)
				{
					item.Value.UsedInGesture = false;
				}
			}
			else
			{
				Gesture activeGesture;

				// With a simple tap still pending, its timer is stopped and a double tap is tried.
				// On success only the double tap is finished and the pending single tap is
				// dropped. On failure the pending single tap fires at once, and this release may
				// start a new delayed single tap. For example, releases at 0 s and 0.15 s both
				// arrive before the 0.2 s timer ends.
				if (_inputState.DelayedGesture != null && _inputState.DelayedGesture.Type == GestureType.SimpleTap)
				{
					if (_simpleTapCoroutine != null)
					{
						StopCoroutine(_simpleTapCoroutine);
						_simpleTapCoroutine = null;
					}

					if (_doubleTapRecognizer.TryRecognize(_inputState, touchInfo, out activeGesture))
					{
						if (activeTouchInfo.UITouch)
						{
							activeGesture.UITouch = activeTouchInfo.UITouch;
							activeGesture.Target = activeTouchInfo.UItarget;
						}

						FinishGesture(activeGesture);
						_inputState.DelayedGesture = null;
					}
					else
					{
						FinishGesture(_inputState.DelayedGesture);
						_inputState.DelayedGesture = null;
						if (_simpleTapRecognizer.TryRecognize(_inputState, touchInfo, out activeGesture))
						{
							if (activeTouchInfo.UITouch)
							{
								activeGesture.UITouch = activeTouchInfo.UITouch;
								activeGesture.Target = activeTouchInfo.UItarget;
							}

							_simpleTapCoroutine = StartCoroutine(ExecuteDelayedGesture(activeGesture, 0.2f));
							_inputState.DelayedGesture = activeGesture;
						}
					}
				}
				else if (_simpleTapRecognizer.TryRecognize(_inputState, touchInfo, out activeGesture))
				{
					if (activeTouchInfo.UITouch)
					{
						activeGesture.UITouch = activeTouchInfo.UITouch;
						activeGesture.Target = activeTouchInfo.UItarget;
					}

					// The tap waits 0.2 seconds before it fires, and it stays in DelayedGesture so
					// that the next release can check it for a double tap.
					_simpleTapCoroutine = StartCoroutine(ExecuteDelayedGesture(activeGesture, 0.2f));
					_inputState.DelayedGesture = activeGesture;
				}

				_inputState.ActiveGesture = null;
			}

			// The finger's record is removed on every path, so a later touch with the same id
			// starts fresh.
			_inputState.ActiveTouches.Remove(touchInfo.FingerId);
		}

		private IEnumerator ExecuteDelayedGesture(Gesture gesture, float delay)
		{
			// The wait uses wall-clock time checked once per frame, so Time.timeScale does not
			// affect it and it ends on the first frame after the delay. The recognizer is indexed
			// directly, so gesture.Type must be registered.
			DateTime startTime = DateTime.Now;
			while ((DateTime.Now - startTime).TotalSeconds < delay)
			{
				yield return null;
			}

			_gestureRecognizers[gesture.Type].FinishGesture(gesture);
			// DelayedGesture is cleared only if it is still this gesture, so a newer pending tap
			// is not dropped.
			if (_inputState.DelayedGesture == gesture)
			{
				_inputState.DelayedGesture = null;
			}
		}

		private bool IsUITouch(TouchInfo touch, out GameObject touchedUIObject)
		{
			// Any EventSystem raycast hit at the touch position counts as a UI touch, and the
			// first result is reported as the target.
			var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
			pointer.position = touch.Position;
			var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, raycastResults);
			if (raycastResults.Count > 0)
			{
				touchedUIObject = raycastResults[0].gameObject;
				return true;
			}

			touchedUIObject = null;
			return false;
		}

		private void StartGesture(Gesture gesture)
		{
			// Only continuous recognizers receive start and update calls; tap recognizers are
			// skipped by the cast, and unregistered types are ignored.
			if (_gestureRecognizers.ContainsKey(gesture.Type))
			{
				var recognizer = _gestureRecognizers[gesture.Type] as ContiniousGestureRecognizer;
				if (recognizer != null)
				{
					recognizer.StartGesture(gesture);
				}
			}
		}

		private void UpdateGesture(Gesture gesture)
		{
			if (_gestureRecognizers.ContainsKey(gesture.Type))
			{
				var recognizer = _gestureRecognizers[gesture.Type] as ContiniousGestureRecognizer;
				if (recognizer != null)
				{
					recognizer.UpdateGesture(_inputState, gesture);
				}
			}
		}

		private void FinishGesture(Gesture gesture)
		{
			// Finishing works for any registered recognizer, tap or continuous; types that are not
			// registered are ignored.
			if (_gestureRecognizers.ContainsKey(gesture.Type))
			{
				_gestureRecognizers[gesture.Type].FinishGesture(gesture);
			}
		}

		/// <summary>
		/// Each forwarder re-raises a recognizer's event to outside subscribers, and the null check
		/// skips raising when nobody has subscribed.
		/// </summary>
		private void SimpleTap_OnGesture(Gesture gesture)
		{
			if (OnSimpleTap != null)
			{
				OnSimpleTap(gesture);
			}
		}

		private void DoubleTap_OnGesture(Gesture gesture)
		{
			if (OnDoubleTap != null)
			{
				OnDoubleTap(gesture);
			}
		}

		private void Swipe_OnGestureEnd(Gesture gesture)
		{
			if (OnSwipeEnd != null)
			{
				OnSwipeEnd(gesture);
			}
		}

		private void Swipe_OnGesture(Gesture gesture)
		{
			if (OnSwipe != null)
			{
				OnSwipe(gesture);
			}
		}

		private void Swipe_OnGestureStart(Gesture gesture)
		{
			if (OnSwipeStart != null)
			{
				OnSwipeStart(gesture);
			}
		}

		private void Drag_OnGestureEnd(Gesture gesture)
		{
			if (OnDragEnd != null)
			{
				OnDragEnd(gesture);
			}
		}

		private void Drag_OnGesture(Gesture gesture)
		{
			if (OnDrag != null)
			{
				OnDrag(gesture);
			}
		}

		private void Drag_OnGestureStart(Gesture gesture)
		{
			if (OnDragStart != null)
			{
				OnDragStart(gesture);
			}
		}

		private void Pinch_OnGestureEnd(Gesture gesture)
		{
			if (OnPinchEnd != null)
			{
				OnPinchEnd(gesture);
			}
		}

		private void Pinch_OnGesture(Gesture gesture)
		{
			if (OnPinch != null)
			{
				OnPinch(gesture);
			}
		}

		private void Pinch_OnGestureStart(Gesture gesture)
		{
			if (OnPinchStart != null)
			{
				OnPinchStart(gesture);
			}
		}
	}
}
