/*
 * A Point whose Init builds an exact-position waypoint controller on the city pathfinding system
 * from the stored Position, so Position must be set before Init runs.
 */
using UnityEngine;
using Core;
using PathfindingSystem;

public class DestroyPoint : Point
{
	private bool _isVisible;
	
	private Vector3 _position;

	public override Vector3 Position { get => _position; set => _position = value; }
	
	public void Init()
	{
		WaypointController = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, _position);
	}
}
