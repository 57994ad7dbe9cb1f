/*
 * Turns drag events into container drop decisions: entering a drop zone that holds a
 * ContainerPlace schedules a delayed put, which raises OnContainerPut and hides the drag avatar
 * until the object moves away again. Drag start and drag end set the Dragging and Transperent
 * flags and add or remove the per-drag handlers.
 */
using UnityEngine;
using System;

public class ContainerDragController
{
    const float ContainerDropDelay = .25f;
    /// <summary>
    /// Compared with a squared distance, so the avatar reappears once the object is more than about
    /// 0.707 units (the square root of 0.5) from where the last put happened.
    /// </summary>
    const float ShowAvatarDistanceSqr = 0.5f;

    public event Action<ContainerPlace> OnContainerPut;

    readonly DragObjectController _dragObjectController;
    ContainerPlace _currentContainerPlace;
    /// <summary>
    /// Key of the pending PutContainer call; zero is treated as no timer scheduled.
    /// </summary>
    uint _putTimerKey;
    Vector3 _lastPutPosition;

    public BoolProperty Transperent = new BoolProperty(false);
    public BoolProperty Selected = new BoolProperty(false);
    public BoolProperty Dragging = new BoolProperty(false);

    public ContainerDragController(DragObjectController dragObject)
    {
        _dragObjectController = dragObject;
        _dragObjectController.OnDragStart += DragObjectController_OnDragStart;
        _dragObjectController.OnDropZoneChanged += DragObjectController_OnDropZoneChanged;
    }

    void DragObjectController_OnDropZoneChanged(DragAndDropZone dragAndDropZone)
    {
        // Leaving every zone clears the target and cancels a pending put so it cannot fire for the
        // old place. A zone with no ContainerPlace in its children leaves the current place and
        // timer unchanged.
        if (dragAndDropZone == null)
        {
            _currentContainerPlace = null;
            if(_putTimerKey != 0)
                MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_putTimerKey);
            return;
        }

        var place = dragAndDropZone.gameObject.GetComponentInChildren<ContainerPlace>();

        if (place != null)
            SetContainerPlace(place);
    }

    void DragObjectController_OnPositionChange(Vector3 position)
    {
        if((position - _lastPutPosition).sqrMagnitude > ShowAvatarDistanceSqr)
        {
            _dragObjectController.ShowAvatar();
            _dragObjectController.OnPositionChange -= DragObjectController_OnPositionChange;
        }
    }

    void DragObjectController_OnDragStart()
    {
        Dragging.Set(true);
        Transperent.Set(true);
        _dragObjectController.ShowAvatar();
        _dragObjectController.OnDragEnd += DragObjectController_OnOnDragEnd;

        // Covers a drag that begins already inside a zone, where no zone-change event arrives; no
        // put is scheduled for it.
        if (_dragObjectController.CurrentDropZone != null)
            _currentContainerPlace = _dragObjectController.CurrentDropZone.gameObject.GetComponentInChildren<ContainerPlace>();
    }

    void SetContainerPlace(ContainerPlace containerPlace)
    {
        _currentContainerPlace = containerPlace;
        if (_putTimerKey != 0)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_putTimerKey);
        // Cancelling before rescheduling keeps only one put pending, timed from the latest zone
        // entry.
        _putTimerKey = MonoSingleton<Director>.Instance.Scheduler.Schedule(PutContainer, ContainerDropDelay);
    }

    void PutContainer()
    {
        if (OnContainerPut != null)
            OnContainerPut(_currentContainerPlace);

        _dragObjectController.HideAvatar();
        _lastPutPosition = _dragObjectController.Position;
        // Removing before adding keeps a single subscription when several puts happen in one drag.
        _dragObjectController.OnPositionChange -= DragObjectController_OnPositionChange;
        _dragObjectController.OnPositionChange += DragObjectController_OnPositionChange;
    }

    void DragObjectController_OnOnDragEnd()
    {
        if (_putTimerKey != 0)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_putTimerKey);

        Transperent.Set(false);
        _currentContainerPlace = null;
        _dragObjectController.OnDragEnd -= DragObjectController_OnOnDragEnd;
        _dragObjectController.OnPositionChange -= DragObjectController_OnPositionChange;
        Dragging.Set(false);
    }
}
