using Core;
using PathfindingSystem;
using UnityEngine;

// Стартовая позиция человека спавна вокруг игроков и был-старта
public class SpawnPoint : Point
{
	// Вес точки спавна
	public int Weight;

	// Сколько раз спавним вокруг этой точки
	public int AgentsSpawns;
	
	private bool _isVisible;
	
	private Vector3 _position;

	public override Vector3 Position { get => _position; set => _position = value; }
	
	public void Init()
	{
		// Built from the position at Init time, so Position must be set before Init and changes
		// afterwards do not reach the waypoint.
		WaypointController = new ExactPositionWaypointController(Game.Controller.City.CityPathfindingSystem, _position);
	}
}
