using System;
using System.Collections;
using System.Linq;
using InputSystem;
using NotificationScripts;
using UnityEngine;

/// <summary>
/// Follows the one object being dragged: finds the drop zone under the finger every frame (UI zones
/// first), tells the zones and the object, and on release drops the object on its zone (the action
/// ends) or, with no zone, cancels it.
/// </summary>
public class DragAndDropManager : MonoSingleton<DragAndDropManager>
{
    private DragAndDropZone[] _zones = new DragAndDropZone[0];
    private Vector2 _pointerPosition;
    private bool _hasPointerPosition;

    public event Action<DragObjectController> OnStartDrag;
    public event Action<DragObjectController> OnEndDrag;

    public DragObjectController CurrentDragObject { get; private set; }

    /// <summary>
    /// A drag already under way is cancelled first. Zones are gathered once, at the start.
    /// </summary>
    public void StartDragging(DragObjectController dragObject)
    {
        if (CurrentDragObject != null)
        {
            CancelDraggingCurrentObject();
        }

        CurrentDragObject = dragObject;
        _hasPointerPosition = false;
        _zones = FindObjectsOfType(typeof(DragAndDropZone)).OfType<DragAndDropZone>()
            .OrderBy(z => z.IsUIZone ? 0 : 1).ToArray();

        InputManager.Instance.OnDrag += InputManager_OnDrag;
        dragObject.OnDragEnd += DragObject_OnDragEnd;

        if (OnStartDrag != null)
        {
            OnStartDrag(dragObject);
        }
    }

    public void CancelDraggingCurrentObject()
    {
        var dragObject = CurrentDragObject;
        if (dragObject == null)
            return;

        FinishDragging();
        LeaveZone(dragObject);
        dragObject.OnActionCanceled();

        if (OnEndDrag != null)
        {
            OnEndDrag(dragObject);
        }
    }

    private void Update()
    {
        if (CurrentDragObject == null || !_hasPointerPosition)
            return;

        var dragObject = CurrentDragObject;
        var zone = _zones.FirstOrDefault(z => z != null && z.isActiveAndEnabled && z.ContainsScreenPoint(_pointerPosition));
        var previous = dragObject.CurrentDropZone;
        if (zone == previous)
        {
            if (zone != null)
            {
                zone.Stay(dragObject);
            }
            return;
        }

        if (previous != null)
        {
            previous.Exit(dragObject);
        }

        dragObject.CurrentDropZone = zone;
        if (zone != null)
        {
            zone.Enter(dragObject);
        }
    }

    private void InputManager_OnDrag(Gesture gesture)
    {
        _pointerPosition = gesture.Position;
        _hasPointerPosition = true;
    }

    private void DragObject_OnDragEnd()
    {
        var dragObject = CurrentDragObject;
        FinishDragging();

        var zone = dragObject.CurrentDropZone;
        LeaveZone(dragObject);
        PostHumanDroppedInside(dragObject);
        if (zone != null && zone.isActiveAndEnabled)
        {
            zone.Handle(dragObject);
            dragObject.OnActionEnded();
        }
        else
        {
            dragObject.OnActionCanceled();
        }

        if (OnEndDrag != null)
        {
            OnEndDrag(dragObject);
        }
    }

    /// <summary>
    /// The outside zones ignore drops while the city looks at an interior: a human dropped there is handed on
    /// with no receiving area, which the buildings take as a drop on the building in focus.
    /// </summary>
    private void PostHumanDroppedInside(DragObjectController dragObject)
    {
        var human = dragObject.ObjectOwner != null ? dragObject.ObjectOwner.GetComponent<HumanPresenter>() : null;
        if (human != null && Game.Controller.City.Look.Value == LocationStates.Interrior)
        {
            var userInfo = new Hashtable { { "DraggedHumanKey", human }, { "DraggedHumanReceivingAreaKey", null } };
            NotificationCenter.Instance.PostNotification("HumanWasDraggedNotification", new Notification(this, userInfo));
        }
    }

    private void LeaveZone(DragObjectController dragObject)
    {
        var zone = dragObject.CurrentDropZone;
        dragObject.CurrentDropZone = null;
        if (zone != null)
        {
            zone.Exit(dragObject);
        }
    }

    private void FinishDragging()
    {
        if (InputManager.Exists)
        {
            InputManager.Instance.OnDrag -= InputManager_OnDrag;
        }

        CurrentDragObject.OnDragEnd -= DragObject_OnDragEnd;
        CurrentDragObject = null;
        _zones = new DragAndDropZone[0];
    }
}
