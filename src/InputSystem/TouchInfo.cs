/*
 * Holds one finger's id and its current position. UpdatePosition records the change from the
 * previous position and the seconds since construction, so TimeDelta is the total elapsed time.
 * For example, moving from (10,10) to (13,14) gives a DeltaPosition of (3,4).
 */
using System;
using UnityEngine;

namespace InputSystem
{
	public class TouchInfo
	{
		private int _fingerId;
		private DateTime _startTime;

		public TouchInfo(int fingerId, Vector2 position)
		{
			_fingerId = fingerId;
			Position = position;
			DeltaPosition = Vector2.zero;
			TimeDelta = 0;
			_startTime = DateTime.Now;
		}

		public int FingerId { get { return _fingerId; } }

		public Vector2 Position { get; protected set; }

		public Vector2 DeltaPosition { get; protected set; }

		public float TimeDelta { get; protected set; }

		public void UpdatePosition(Vector2 position)
		{
			DeltaPosition = position - Position;
			TimeDelta = (float)(DateTime.Now - _startTime).TotalSeconds;
			Position = position;
		}
	}
}
