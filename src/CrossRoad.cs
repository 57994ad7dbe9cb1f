/*
 * Chooses the road connection an agent takes out of a crossroad. GetConnection sums weight and
 * agent counts over the outgoing connections and asks each one for a RoadConnectionState. It then
 * returns a funnel route at once, or makes a weighted random pick among the positive priorities.
 * Init must run before routing.
 */
using System;
using System.Collections.Generic;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;
using PathfindingSystem;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class CrossRoad
{
	[JsonProperty("ar")]
	public float ActivasionRadius;

	[Obsolete, JsonProperty("wp")]
	public WaypointController _waypoint;

	[Obsolete, JsonProperty("co")]
	public List<RoadConnection> _connections = new List<RoadConnection>();

	private List<RoadConnectionState> _connectionState = new List<RoadConnectionState>();

	[JsonIgnore]
	public bool IsBuildingCrossRoad;

	[JsonIgnore]
	public List<RoadConnection> Connections { get { return _connections; } }

	public CrossRoad()
	{
	}

	public void Init()
	{
		for (int i = 0; i < _connections.Count; i++)
			_connections[i].Init();

		// Reads the center and radius from the deserialized waypoint, so _waypoint must already be
		// set when Init runs.
		if (Application.isPlaying)
			_waypoint = new RadiusWaypointController(Game.Controller.City.CityPathfindingSystem, _waypoint.CenterPosition,
				_waypoint.Radius);
	}

	public WaypointController GetWaypoint()
	{
		return _waypoint;
	}

	public RoadConnectionState GetConnection(CrossRoad fromRoad, bool ignoreFunnel)
	{
		if (_connections == null || _connections.Count == 0)
			return null;

		if (_connections.Count == 1)
			return _connections[0].GetPriorityRoute(1, 1);

		int totalWeight = 0;
		int totalAgents = 0;
		float priorityTotalWeight = 0f;

		for (int i = 0; i < _connections.Count; i++)
		{
			if (fromRoad != null && _connections[i].ToCrossRoad == fromRoad)
			{
				continue;
			}
			totalWeight += _connections[i].Weight;
			totalAgents += _connections[i].AgentsEntryCount;
		}

		// This shared buffer is cleared on every call, so states from an earlier call are no
		// longer in it.
		_connectionState.Clear();
		bool suspicion = false;
		for (int i = 0; i < _connections.Count; i++)
		{
			if (_connections[i].ToCrossRoad == fromRoad)
			{
				continue;
			}
			var state = _connections[i].GetPriorityRoute(totalWeight, totalAgents);
			// float.MinValue marks a closed route and is dropped. float.MaxValue marks an open
			// funnel, which is returned at once unless ignoreFunnel drops it.
			if (state.Priority != float.MinValue)
			{
				if (state.Priority != float.MaxValue || !ignoreFunnel)
				{
					_connectionState.Add(state);
				}
			}
			if (state.Priority == float.MaxValue && !ignoreFunnel)
			{
				return state;
			}

			if (!ignoreFunnel)
			{
				suspicion |= state.Suspicion;
			}
			if (state.Priority > 0 && state.Priority != float.MaxValue)
			{
				priorityTotalWeight += state.Priority;
			}
		}

		// Weighted draw: with priorities 3 and 5 the total is 8. A draw of 4 passes the first (4 >
		// 3) and lands in the second (4 <= 3 + 5).
		float randomValue = UnityEngine.Random.Range(0f, priorityTotalWeight);
		priorityTotalWeight = 0f;

		for (int i = 0; i < _connectionState.Count; i++)
		{
			_connectionState[i].Suspicion = suspicion;
		}

		// When nothing usable was collected, falls back to the first connection, scored as if it
		// were alone.
		if (_connectionState.Count == 0)
		{
			return _connections[0].GetPriorityRoute(1, 1);
		}

		for (int i = 0; i < _connectionState.Count; i++)
		{
			float priority = _connectionState[i].Priority;

			if (priority >= 0)
			{
				if (randomValue <= priority + priorityTotalWeight)
				{
					return _connectionState[i];
				}
				priorityTotalWeight += priority;
			}
		}

		// Reached when no non-negative priority covers the draw, for example when every collected
		// priority is negative; the pick is then uniform.
		return _connectionState[UnityEngine.Random.Range(0, _connectionState.Count)];
	}

	public void SetWaypoint(WaypointController waypoint)
	{
		_waypoint = waypoint;
	}
}
