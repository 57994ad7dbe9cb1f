/*
 * Base for gestures that last over several frames. A subclass's TryRecognize creates the gesture,
 * StartGesture raises OnGestureStart, UpdateGesture raises OnGesture on each update, and
 * FinishGesture raises OnGestureEnd. Start and finish ignore null gestures and gestures of another
 * type.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public abstract class ContiniousGestureRecognizer : GestureRecognizer
    {
        public event GestureHandler OnGestureStart;
        public event GestureHandler OnGestureEnd;

        public abstract bool TryRecognize(InputState inputState, out Gesture gesture);

        protected ContiniousGestureRecognizer(GestureType type, Camera raycastCamera)
            : base(type, raycastCamera)
        { }
        
        public virtual void UpdateGesture(InputState inputState, Gesture gesture)
        {
            RaiseOnGesture(gesture);
        }
        
        public virtual void StartGesture(Gesture gesture)
        {
            if (gesture != null && gesture.Type == Type)
            {
                RaiseOnGestureStart(gesture);
            }
        }

        /// <summary>
        /// Overrides the base so that finishing raises OnGestureEnd instead of OnGesture.
        /// </summary>
        public override void FinishGesture(Gesture gesture)
        {
            if (gesture != null && gesture.Type == Type)
            {
                RaiseOnGestureFinish(gesture);
            }
        }
        
        protected void RaiseOnGestureStart(Gesture gesture)
        {
            if (OnGestureStart != null)
            {
                OnGestureStart(gesture);
            }
        }
    
        protected void RaiseOnGestureFinish(Gesture gesture)
        {
            if (OnGestureEnd != null)
            {
                OnGestureEnd(gesture);
            }
        }
    }
}
