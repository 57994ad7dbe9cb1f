/*
 * Data passed from recognizers to listeners; continuous recognizers change the same instance frame
 * after frame.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public class Gesture
    {
        private float _moveDistance = float.MinValue;

        public GameObject Target { get; set; }

        public Vector2 Position { get; set; }

        public Vector2 DeltaPosition { get; set; }

        public float TimeDelta { get; set; }

        public float Duration { get; set; }

        public GestureType Type { get; set; }

        public bool UITouch { get; set; }

        public float MoveDistance 
        { 
            get
            {
                // float.MinValue marks the value as unset, so the magnitude of DeltaPosition is
                // used; for example, a delta of (3,4) gives 5. Pinch sets it explicitly.
                return _moveDistance == float.MinValue ? DeltaPosition.magnitude : _moveDistance;
            }
            set
            {
                _moveDistance = value;
            }
        }
    }
}
