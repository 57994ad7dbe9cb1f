/*
 * Per-finger tracking records and the shared state that InputManager and its recognizers read:
 * active touches keyed by finger id, the one running gesture, and one tap held pending.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
	public class TouchTrackingInfo
	{
		public float TouchTime;
		public Vector2 SumDeltaPosition = Vector2.zero;
		public bool UsedInGesture;
		public bool UITouch;
		public GameObject UItarget;
		public TouchInfo Touch { get; set; }
	}
	public class InputState
	{
		public readonly Dictionary<int, TouchTrackingInfo> ActiveTouches = new Dictionary<int, TouchTrackingInfo>();
		public Gesture ActiveGesture;
		public Gesture DelayedGesture;
	}
}
