/*
 * Root of all recognizers. It holds the gesture type, the camera used for raycasts, the shared
 * thresholds and the OnGesture event; FinishGesture raises that event only for a gesture of this
 * recognizer's type.
 */
using UnityEngine;

namespace InputSystem
{
    public abstract class GestureRecognizer
    {
        /// <summary>
        /// Delays are in seconds; distances are in screen pixels, the units of touch positions.
        /// </summary>
        public const float DoubleTapDelay = 0.2f;
        public const float DoubleTapMaxDistance = 40f;
        public const float LongTapDelay = 1f;
        public const float LongTapMaxOffset = 25f;
        public const float SwipeOffset = 25f;

        public delegate void GestureHandler(Gesture gesture);
        
        public event GestureHandler OnGesture;

        protected Camera raycastCamera;

        public GestureType Type { get; protected set; }

        protected GestureRecognizer(GestureType type, Camera raycastCamera)
        {
            this.Type = type;
            this.raycastCamera = raycastCamera;
        }
        
        public virtual void FinishGesture(Gesture gesture)
        {
            if (gesture != null && gesture.Type == Type)
            {
                RaiseOnGesture(gesture);
            }
        }

        /// <summary>
        /// The default does nothing.
        /// </summary>
        public virtual void CancelGesture()
        {
        }

        protected GameObject GetTouchedObject(Vector2 position)
        {
            GameObject gameObject = null;
            RaycastHit hit;
            Ray ray = raycastCamera.ScreenPointToRay((Vector3)position);

            // Casts up to 1000 units against the default layers minus layers 8 and 16, and returns
            // the hit collider's object, or null.
            if (Physics.Raycast(ray, out hit, 1000, Physics.DefaultRaycastLayers & ~(1 << 8) & ~(1 << 16)))
            {
                gameObject = hit.collider.gameObject;
            }

            return gameObject;
        }
        
        protected void RaiseOnGesture(Gesture gesture)
        {
            if (OnGesture != null)
            {
                OnGesture(gesture);
            }
        }
    }
}
