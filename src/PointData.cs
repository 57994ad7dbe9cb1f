/*
 * Plain data pairing a waypoint description with a world position.
 */
using UnityEngine;

public class PointData
{
	public WaypointData Waypoint;
	public Vector3 Position;
}
