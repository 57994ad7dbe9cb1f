/*
 * Publishes its transform in a static field on Awake; the last instance to wake up wins.
 */
using UnityEngine;

namespace IXRIRA.UI
{
    public class UIRoot : MonoBehaviour
    {
        public static Transform CanvasTransform;

        private void Awake()
        {
            CanvasTransform = transform;
        }
    }
}
