/*
 * Starts a swipe once the lowest-numbered active finger has moved more than 25 px in total. It
 * remembers that finger's id so UpdateGesture keeps following the same finger each frame.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public class SwipeGestureRecognizer : ContiniousGestureRecognizer
    {
        /// <summary>
        /// Written in TryRecognize and read by UpdateGesture.
        /// </summary>
        private int _trackingFingerId;
        private float _swipeSqrOffset = 25f * 25f;

        public SwipeGestureRecognizer(Camera raycastCamera)
            : base(GestureType.Swipe, raycastCamera)
        { }

        public override bool TryRecognize(InputState inputState, out Gesture gesture)
        {
            if(inputState.ActiveTouches.Count > 0)
            {
                TouchTrackingInfo touchInfo = null; 
                int i = 0;
                // Scans ids from 0 upward; with only finger 1 active, i=0 misses and i=1 is taken.
                while(touchInfo == null)
                {
                    if(inputState.ActiveTouches.ContainsKey(i))
                    {
                        touchInfo = inputState.ActiveTouches[i];
                        _trackingFingerId = i;
                    }

                    i++;
                }

                // The movement must strictly exceed the offset: (15,20) gives 625 and is not a
                // swipe, while (15,21) gives 666 and is.
                if(touchInfo.SumDeltaPosition.sqrMagnitude > _swipeSqrOffset)
                {
                    gesture = new Gesture()
                    {
                        Type = Type,
                        Position = touchInfo.Touch.Position,
                        Duration = touchInfo.TouchTime,
                        Target = GetTouchedObject(touchInfo.Touch.Position),
                        DeltaPosition = touchInfo.Touch.DeltaPosition,
                        TimeDelta = touchInfo.Touch.TimeDelta
                    };

                    return true;
                }
            }

            gesture = null;
            return false;
        }

        public override void UpdateGesture(InputState inputState, Gesture gesture)
        {
            // If the tracked finger has lifted, the gesture is no longer updated.
            if (gesture.Type == Type && inputState.ActiveTouches.ContainsKey(_trackingFingerId))
            {
                TouchTrackingInfo touchInfo = inputState.ActiveTouches[_trackingFingerId];
                gesture.Position = touchInfo.Touch.Position;
                gesture.Duration = touchInfo.TouchTime;
                gesture.DeltaPosition = touchInfo.Touch.DeltaPosition;
                gesture.TimeDelta = touchInfo.Touch.TimeDelta;
                                
                base.UpdateGesture(inputState, gesture);
            }
        }
    }
}
