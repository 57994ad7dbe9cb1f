/*
 * Waypoint position with a radius that defaults to 3 units.
 */
using UnityEngine;
using PathfindingSystem;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

public class WaypointData
{
    public Vector3 Position;
    public float Radius = 3f;
}
