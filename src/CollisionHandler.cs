/*
 * Forwards Unity trigger enter and exit callbacks on this object as events carrying both
 * GameObjects, ignoring contacts with its own parent, and lets callers switch the assigned
 * collider on or off.
 */
using UnityEngine;


    public class CollisionHandler : MonoBehaviour
    {
        public delegate void OnCollisionDelegate(GameObject collidedObject, GameObject otherGameObject);

        public ColliderType ColliderType;
        public Collider GOCollider;

        public bool DebugMode;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event OnCollisionDelegate OnCollisionEnterEvent = delegate(GameObject a, GameObject b) {};
		public event OnCollisionDelegate OnCollisionExitEvent = delegate(GameObject a, GameObject b) {};

        public void DeactivateCollider()
        {
            // Does nothing when no collider has been assigned.
            if (GOCollider != null)
            {
                GOCollider.enabled = false;
            }
        }

        public void ActivateCollider()
        {
            if (GOCollider != null)
            {
                GOCollider.enabled = true;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Skips triggers raised by the parent's own collider, so a child sensor does not
            // report touching the body it is attached to.
            if(other.transform == transform.parent)
            {
                return;
            }
            var objTauntTarget = other.gameObject;
            if (DebugMode)
			{
                Logger.Info.Log(this, "Collision between " + gameObject.tag + " and " + objTauntTarget.tag);
			}

            OnCollisionEnterEvent(gameObject, objTauntTarget);
        }

        private void OnTriggerExit(Collider other)
        {
            if(other.transform == transform.parent)
            {
                return;
            }
            var objTauntTarget = other.gameObject;
            if (DebugMode)
			{
				Logger.Info.Log(this, "Collision ended between " + gameObject.tag + " and " + objTauntTarget.tag);
			}

            OnCollisionExitEvent(gameObject, objTauntTarget);
        }
    }
