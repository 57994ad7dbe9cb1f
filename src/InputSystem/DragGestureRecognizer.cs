/*
 * Starts a drag when finger 0 has been held longer than LongTapDelay while its total movement
 * stays under 25 px, and the touched object has an active and enabled DragObjectController. For a
 * UI touch the target is the UI element; otherwise it is the physics raycast hit. UpdateGesture
 * then copies finger 0's latest position and timing into the same gesture instance each frame.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public class DragGestureRecognizer : ContiniousGestureRecognizer
    {
        /// <summary>
        /// Squared LongTapMaxOffset, compared with the squared summed movement.
        /// </summary>
        private float _longTapSqrMaxOffset = 25f * 25f;

        public DragGestureRecognizer(Camera raycastCamera)
            : base(GestureType.Drag, raycastCamera)
        { }

        public override bool TryRecognize(InputState inputState, out Gesture gesture)
        {
            if (inputState.ActiveTouches.ContainsKey(0))
            {
                TouchTrackingInfo touchInfo = inputState.ActiveTouches[0];
                // A hold of 1.2 s with summed movement (15,19) gives 586, below 625, so the test
                // passes; (15,20) gives exactly 625 and fails.
                if (touchInfo.TouchTime > LongTapDelay && touchInfo.SumDeltaPosition.sqrMagnitude < _longTapSqrMaxOffset)
                {
                    DragObjectController dragController = null;
                    GameObject gameObject = null;

                    if(touchInfo.UITouch)
                    {
                        // A UI touch without a target only logs a warning and yields no gesture.
                        if(touchInfo.UItarget == null)
                        {
                            Logger.Warning.Log(this,"touchInfo.UItarget == null!");
                        }
                        else
                        {
                            gameObject = touchInfo.UItarget;
                            // The component must be on the hit object itself; components on its
                            // parents are not looked up.
                            dragController = gameObject.GetComponent<DragObjectController>();
                        }
                    }
                    else
                    {
                        gameObject = GetTouchedObject(touchInfo.Touch.Position);
                        if (gameObject != null)
                        {
                            dragController = gameObject.GetComponent<DragObjectController>();
                        }
                    }

                    if (dragController != null && dragController.isActiveAndEnabled)
                    {
                            gesture = new Gesture()
                            {
                                Type = Type,
                                Position = touchInfo.Touch.Position,
                                Duration = touchInfo.TouchTime,
                                Target = gameObject,
                                DeltaPosition = touchInfo.Touch.DeltaPosition,
                                TimeDelta = touchInfo.Touch.TimeDelta
                            };

                            return true;
                    }
                }
            }

            gesture = null;
            return false;
        }

        public override void UpdateGesture(InputState inputState, Gesture gesture)
        {
            // Only finger 0 is followed; once it is gone, the gesture is no longer updated.
            if (gesture.Type == Type && inputState.ActiveTouches.ContainsKey(0))
            {
                TouchTrackingInfo touchInfo = inputState.ActiveTouches[0];
                gesture.Position = touchInfo.Touch.Position;
                gesture.Duration = touchInfo.TouchTime;
                gesture.DeltaPosition = touchInfo.Touch.DeltaPosition;
                gesture.TimeDelta = touchInfo.Touch.TimeDelta;

                base.UpdateGesture(inputState, gesture);
            }
        }
    }
}
