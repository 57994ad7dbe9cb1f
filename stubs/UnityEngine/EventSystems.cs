// Stand-in for the Unity engine: UnityEngine.EventSystems; nothing is laid out, so a UI raycast finds nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The first enabled EventSystem becomes current, as in Unity.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get => _current;
            set => _current = value;
        }

        private void OnEnable()
        {
            if (_current == null)
            {
                _current = this;
            }
        }

        private void OnDisable()
        {
            if (_current == this)
            {
                _current = null;
            }
        }

        /// <summary>
        /// Only clears the list, so a UI raycast never hits anything here, unlike Unity, which
        /// fills the list with the sorted hits of every active raycaster.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
