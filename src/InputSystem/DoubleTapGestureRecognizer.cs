/*
 * Recognizes a second tap while a simple tap waits as the input state's delayed gesture. It reuses
 * the simple-tap construction, then checks the distance and retypes the result as a double tap.
 */
using System;
using UnityEngine;

namespace InputSystem
{
    public class DoubleTapGestureRecognizer : SimpleTapGestureRecognizer
    {
        /// <summary>
        /// Kept squared to compare with sqrMagnitude; 40 equals DoubleTapMaxDistance.
        /// </summary>
        private const float _doubleTapSqrMaxDistance = 40f * 40f;

        public DoubleTapGestureRecognizer(Camera raycastCamera)
            : base(raycastCamera)
        {
            Type = GestureType.DoubleTap;
        }

        public override bool TryRecognize(InputState inputState, TouchInfo endedTouch, out Gesture gesture)
        {
            if (inputState.DelayedGesture != null && inputState.DelayedGesture.Type == GestureType.SimpleTap)
            {
                Gesture simpleGesture;
                if (base.TryRecognize(inputState, endedTouch, out simpleGesture))
                {
                    // Taps at (100,100) and (120,130) give 400+900=1300, which is below 1600, so
                    // they form a double tap; taps at (100,100) and (130,140) give 2500, so they
                    // do not.
                    if ((inputState.DelayedGesture.Position - simpleGesture.Position).sqrMagnitude < _doubleTapSqrMaxDistance)
                    {
                        gesture = simpleGesture;
                        gesture.Type = Type;

                        return true;
                    }
                }
            }

            gesture = null;
            return false;
        }
    }
}
