/*
 * Base for one-shot gestures, decided from the input state and the touch that just ended.
 */
using UnityEngine;

namespace InputSystem
{
    public abstract class SimpleGestureRecognizer : GestureRecognizer
    {
        public abstract bool TryRecognize(InputState inputState, TouchInfo endedTouch, out Gesture gesture);

        protected SimpleGestureRecognizer(GestureType type, Camera raycastCamera)
            : base(type, raycastCamera)
        {}
    }
}
