/*
 * Manages the standby points found among the waypoints of this object's WaypointNode. When a human
 * is dropped on the child DragAndDropZone outside interior view and a point is free, it posts
 * HumanWasDraggedNotification. Every enabled zone handles that notification by releasing any point
 * the human holds, and only the receiving zone reserves a free point and sends a human with a
 * non-zero post there. When the human's waypoint ends, the reserved point takes it, and a
 * celebrity's life ending also frees its point.
 */
using System.Collections;
using System.Collections.Generic;
using NotificationScripts;
using UnityEngine;

public class OutsideWaypointZoneController : MonoBehaviour
{
    #region Private Members

    private DragAndDropZone _dragAndDropZone;
    private WaypointNode _node;
    /// <summary>
    /// Filled once in Awake in the order of the node's waypoints; that order decides which free
    /// point is picked first.
    /// </summary>
    private List<StandbyPoint> _allPoints;

    #endregion Private Members

    #region Methods 

    private void Awake()
    {
        _dragAndDropZone = GetComponentInChildren<DragAndDropZone>();
        _node = GetComponent<WaypointNode>();
        GrabAllStandbyPoints();
    }

    /// <summary>
    /// Unsubscribing first keeps a single zone handler if one is already attached; Awake has set
    /// _dragAndDropZone before this runs.
    /// </summary>
    private void OnEnable()
    {
        UnsubscribeOnZoneEvents();
        SubscribeOnZoneEvents();
      
        NotificationCenter.Instance.AddObserver(HandleHumanDraggedNotification, "HumanWasDraggedNotification", true);
        ViewController.Events.SpawnController.CelebrityLifeEnded += HandleOnCelebrityLifeEndedEvent;
    }

    private void OnDisable()
    {
        UnsubscribeOnZoneEvents();
        
        NotificationCenter.Instance.RemoveObserver(HandleHumanDraggedNotification, "HumanWasDraggedNotification");
        ViewController.Events.SpawnController.CelebrityLifeEnded -= HandleOnCelebrityLifeEndedEvent;
    }

    private void SubscribeOnZoneEvents()
    {
        _dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandleObjectEvent;
    }

    private void UnsubscribeOnZoneEvents()
    {
        _dragAndDropZone.OnZoneHandledObjectEvent -= HandleOnZoneHandleObjectEvent;
    }

    public bool HasFreeStandByPoint()
    {
        StandbyPoint free = GetUnreservedPoint();
        return free != null;
    }

    /// <summary>
    /// Does nothing when no point is free or the human's post is zero.
    /// </summary>
    public void SendStaffOutside(HumanPresenter human)
    {
        if (HasFreeStandByPoint() && human.Controller.Post.Value != 0)
        {
            SendHumanOutside(human);
        }
    }

    private void GrabAllStandbyPoints()
    {
        if(_allPoints == null)
            _allPoints = new List<StandbyPoint>();

        foreach (var point in _node.Waypoints)
        {
            StandbyPoint standbyPoint = point.GetComponent<StandbyPoint>();
            if (standbyPoint != null)
            {
                _allPoints.Add(standbyPoint);
            }
        }
    }

    /// <summary>
    /// Returns the first point with neither a human nor a reservation, or null when all are taken.
    /// </summary>
    private StandbyPoint GetUnreservedPoint()
    {
        StandbyPoint target = null;
        foreach (var point in _allPoints)
        {
            if (!point.ContainHuman() && !point.IsReserved())
            {
                target = point;
                break;
            }
        }

        return target;
    }

    private StandbyPoint GetReservedPoint(HumanPresenter human)
    {
        StandbyPoint target = null;

        foreach (var point in _allPoints)
        {
            if (point.IsReserved(human))
            {
                target = point;
                break;
            }
        }

        return target;
    }

    /// <summary>
    /// Reserves the point so later free-point checks skip it, sets it as the human's waypoint and
    /// listens on the human's own notifications for arrival.
    /// </summary>
    private void SendHumanOutside(HumanPresenter human)
    {
        StandbyPoint target = GetUnreservedPoint();
        if(target != null)
        {
            human.transform.SetParent(ViewController.Instance.HumanPoolPresenter.transform);
            target.ReserveForHuman(human);
            Waypoint waypoint = target.GetComponent<Waypoint>();
            human.Waypoint.Set(waypoint.WaypointController);
            human.InnerNotificationManager.AddObserver(HandleWaypointEndedNotification, "WaypointEndedNotification", true);
        }
    }

    #endregion Methods

    #region EventHandlers

    /// <summary>
    /// Ignored while the city look is Interrior. Only the free-point check happens here; the move
    /// itself runs in HandleHumanDraggedNotification, which every zone receives.
    /// </summary>
    private void HandleOnZoneHandleObjectEvent(DragObjectController dObj)
    {
        if (Game.Controller.City.Look.Value == LocationStates.Interrior)
            return;

        UnityEngine.MonoBehaviour objowner = dObj.ObjectOwner;

        if (objowner != null)
        {
            var human = dObj.ObjectOwner.GetComponent<HumanPresenter>();
            
            if (human != null)
            {
                if (HasFreeStandByPoint())
                {
                    Hashtable userInfo = new Hashtable();
                    userInfo.Add("DraggedHumanKey", human);
                    userInfo.Add("DraggedHumanReceivingAreaKey", this);
                    Notification notification = new Notification(this, userInfo);
                    NotificationCenter.Instance.PostNotification("HumanWasDraggedNotification", notification);
                }
                else
                {
                    Debug.LogWarning("Add alert (on human dragged on outside zone with no places)");
                }
            }
        }
    }

    /// <summary>
    /// Each zone first removes the human from its own points, so a move between zones frees the old
    /// point; only the zone named in the notification then sends it out, checking again for a free
    /// point.
    /// </summary>
    private void HandleHumanDraggedNotification(Notification notification)
    {
        var human = notification.Data["DraggedHumanKey"] as HumanPresenter;
        var receivingZone = notification.Data["DraggedHumanReceivingAreaKey"] as OutsideWaypointZoneController;

        if (human != null)
        {
            RemoveHuman(human);

            if (receivingZone == this && HasFreeStandByPoint() && human.Controller.Post.Value != 0)
            {
                SendHumanOutside(human);
            }
        }
    }
    
    /// <summary>
    /// The sender is the human whose waypoint ended; the point reserved for it in this zone now
    /// takes it.
    /// </summary>
    private void HandleWaypointEndedNotification(Notification e)
    {
        HumanPresenter human = ((MonoBehaviour)e.Sender).GetComponent<HumanPresenter>();
        if (human != null)
        {
            StandbyPoint reservedPoint = GetReservedPoint(human);
            if (reservedPoint != null)
            {
                reservedPoint.SetHuman(human);

            }
        }
    }

    private void HandleOnCelebrityLifeEndedEvent(HumanPresenter human)
    {
        if (human)
            RemoveHuman(human);
    }

    /// <summary>
    /// Stops at the first point that held or reserved the human; DeleteReserve is tried only when
    /// RemoveHuman on that point returned false.
    /// </summary>
    private void RemoveHuman(HumanPresenter human)
    {
        foreach (var point in _allPoints)
        {
            if (point.RemoveHuman(human) || point.DeleteReserve(human))
            {
                break;
            }
        }
    }
    #endregion EventHandlers
}
