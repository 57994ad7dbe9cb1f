/*
 * Recognizes a pinch whenever exactly two touches are active. Each update reports how much the
 * distance between the fingers shrank since the previous frame, as MoveDistance: positive when
 * closing and negative when spreading. Both touches are marked as used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
    public class PinchGestureRecognizer : ContiniousGestureRecognizer
    {
        public PinchGestureRecognizer()
            : base(GestureType.Pinch, null)
        { }

        public override bool TryRecognize(InputState inputState, out Gesture gesture)
        {
            if(inputState.ActiveTouches.Count == 2)
            {
                // Both touches are fetched in ascending finger id order.
                TouchTrackingInfo[] touchesInfo = GetTouchesInfo(inputState.ActiveTouches);
                float moveDistance = GetMoveDistance(touchesInfo[0].Touch, touchesInfo[1].Touch);
                gesture = new Gesture()
                {
                    Type = Type,
                    Duration = 0,
                    Target = null,
                    TimeDelta = touchesInfo[0].Touch.TimeDelta,
                    MoveDistance = moveDistance,
                    UITouch = touchesInfo[0].UITouch || touchesInfo[1].UITouch
                };

                // Flags both touches as taken by this pinch.
                touchesInfo[0].UsedInGesture = true;
                touchesInfo[1].UsedInGesture = true;

                return true;
            }

            gesture = null;
            return false;
        }

        public override void UpdateGesture(InputState inputState, Gesture gesture)
        {
            if(gesture.Type == Type && inputState.ActiveTouches.Count == 2)
            {
                TouchTrackingInfo[] touchesInfo = GetTouchesInfo(inputState.ActiveTouches);
                gesture.TimeDelta = touchesInfo[0].Touch.TimeDelta;
                // Duration comes from the first finger; TryRecognize starts it at 0.
                gesture.Duration = touchesInfo[0].TouchTime;
                gesture.MoveDistance = GetMoveDistance(touchesInfo[0].Touch, touchesInfo[1].Touch);

                base.UpdateGesture(inputState, gesture);
            }
        }

        private TouchTrackingInfo[] GetTouchesInfo(Dictionary<int, TouchTrackingInfo> activeTouches)
        {
            if(activeTouches.Count != 2)
            {
                return null;
            }

            TouchTrackingInfo[] res = new TouchTrackingInfo[2];
            // Scans ids from 0 upward until two are found; with ids 0 and 1, res is filled at j=0
            // and j=1.
            for (int i = 0, j = 0; i < 2; j++)
            {
                if (activeTouches.ContainsKey(j))
                {
                    res[i] = activeTouches[j];
                    i++;
                }
            }

            return res;
        }

        private float GetMoveDistance(TouchInfo touch0, TouchInfo touch1)
        {
            // The previous position is the current position minus this frame's delta.
            Vector2 prevTouch0Position = touch0.Position - touch0.DeltaPosition;
            Vector2 prevTouch1Position = touch1.Position - touch1.DeltaPosition;
            float prevDistance = (prevTouch0Position - prevTouch1Position).magnitude;
            float currDistance = (touch0.Position - touch1.Position).magnitude;

            // Previous points (100,0) and (300,0) are 200 apart; current points (120,0) and
            // (280,0) are 160 apart, so the result is 40.
            return prevDistance - currDistance;
        }
    }
}
