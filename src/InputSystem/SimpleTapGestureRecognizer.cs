/*
 * Builds a tap gesture from a touch that just ended, as long as the input state still tracks that
 * finger. Finishing raises it through the base OnGesture; double taps build on this construction.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public class SimpleTapGestureRecognizer : SimpleGestureRecognizer
    {
        public SimpleTapGestureRecognizer(Camera raycastCamera) : 
            base(GestureType.SimpleTap, raycastCamera)
        {}

        public override bool TryRecognize(InputState inputState, TouchInfo endedTouch, out Gesture gesture)
        {
            // If the ended finger is no longer tracked, no tap is made.
            if(inputState.ActiveTouches.ContainsKey(endedTouch.FingerId))
            {
                TouchTrackingInfo inactiveInfo = inputState.ActiveTouches[endedTouch.FingerId];
                // DeltaPosition is the movement summed over the whole touch, not the last frame's
                // step, and the target comes from a raycast.
                gesture = new Gesture()
                {
                    Type = Type,
                    Position = endedTouch.Position,
                    Duration = inactiveInfo.TouchTime,
                    Target = GetTouchedObject(endedTouch.Position),
                    DeltaPosition = inactiveInfo.SumDeltaPosition,
                    TimeDelta = inactiveInfo.Touch.TimeDelta
                };

                return true;
            }
            
            gesture = null;
            return false;
        }

        public override void FinishGesture(Gesture gesture)
        {
            base.FinishGesture(gesture);
        }
    }
}
