using System;
using InputSystem;
using UnityEngine;

/// <summary>
/// A place where dragged objects can be dropped. A UI zone covers the screen rect of its
/// DropRectBound; a zone in the world covers a ground area of _groundSize around its position.
/// DragAndDropManager reports the dragged object entering, staying over, leaving and being dropped
/// on the zone.
/// </summary>
public class DragAndDropZone : MonoBehaviour
{
    [SerializeField]
    private Vector2 _groundSize = Vector2.one;

    public RectTransform DropRectBound;

    public event Action<DragObjectController> OnZoneEnterEvent;
    public event Action<DragObjectController> OnZoneStayEvent;
    public event Action<DragObjectController> OnZoneExitEvent;
    public event Action<DragObjectController> OnZoneHandledObjectEvent;

    public bool IsUIZone
    {
        get { return DropRectBound != null; }
    }

    public bool ContainsScreenPoint(Vector2 screenPoint)
    {
        if (IsUIZone)
        {
            Vector3 center = InputManager.Instance.UICamera.WorldToScreenPoint(DropRectBound.position);
            Rect rect = DropRectBound.rect;
            Canvas canvas = CanvasFinder.GetMainCanvas();
            if (canvas != null)
            {
                rect.size = rect.size * canvas.scaleFactor;
            }
            rect.center = new Vector2(center.x, center.y);
            return rect.Contains(screenPoint);
        }

        Vector3 point = InputManager.GetPointOnXOZSurface(screenPoint);
        Vector3 position = transform.position;
        return Mathf.Abs(point.x - position.x) <= _groundSize.x / 2 && Mathf.Abs(point.z - position.z) <= _groundSize.y / 2;
    }

    internal void Enter(DragObjectController dragObject)
    {
        Raise(OnZoneEnterEvent, dragObject);
    }

    internal void Stay(DragObjectController dragObject)
    {
        Raise(OnZoneStayEvent, dragObject);
    }

    internal void Exit(DragObjectController dragObject)
    {
        Raise(OnZoneExitEvent, dragObject);
    }

    internal void Handle(DragObjectController dragObject)
    {
        Raise(OnZoneHandledObjectEvent, dragObject);
    }

    private static void Raise(Action<DragObjectController> handler, DragObjectController dragObject)
    {
        if (handler != null)
        {
            handler(dragObject);
        }
    }
}
