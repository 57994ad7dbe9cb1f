/*
 * Abstract positioned point; subclasses define Position storage; carries controller and priority.
 */
using UnityEngine;
using PathfindingSystem;

public abstract class Point
{
    public abstract Vector3 Position
    {
        get;
        set;
    }

    public WaypointController WaypointController;
    public float Priority;

}
