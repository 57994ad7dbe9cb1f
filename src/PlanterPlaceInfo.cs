/*
 * Serializable bundle of inspector-set references for one planter slot: the Transform the planter
 * is parented under, and four staff waypoints for idle, watering, harvesting and planting. The
 * fields are exposed only through read-only getters. PlanterPresenter.Create uses PlanterPosition
 * as the parent of the new planter object.
 */
using System;
using UnityEngine;

[Serializable]
public class PlanterPlaceInfo
{
    [SerializeField]
    private Transform _planterPosition = null;
    [SerializeField]
    private Waypoint _idleStaffWaypoint = null;
    [SerializeField]
    private Waypoint _wateringStaffWaypoint = null;
    [SerializeField]
    private Waypoint _harvestingStaffWaypoint = null;
    [SerializeField]
    private Waypoint _plantingStaffWaypoint = null;

    public Transform PlanterPosition
    {
        get { return _planterPosition; }
    }

    public Waypoint IdleStaffWaypoint
    {
        get { return _idleStaffWaypoint; }
    }

    public Waypoint WateringStaffWaypoint
    {
        get { return _wateringStaffWaypoint; }
    }

    public Waypoint HarvestingStaffWaypoint
    {
        get { return _harvestingStaffWaypoint; }
    }

    public Waypoint PlantingStaffWaypoint
    {
        get { return _plantingStaffWaypoint; }
    }
}
