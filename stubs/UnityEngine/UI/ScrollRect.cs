// Stand-in for the Unity engine: UnityEngine.UI ScrollRect and HorizontalLayoutGroup (plain state).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public RectTransform content { get; set; }
        public MovementType movementType { get; set; } = MovementType.Elastic;

        /// <summary>
        /// These are plain values here, while in Unity setting them moves the content.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : UIBehaviour
    {
    }
}
