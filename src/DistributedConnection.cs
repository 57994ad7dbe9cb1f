/*
 * Route that balances traffic: its priority is its weight minus a penalty for the share of agents
 * that already entered it.
 */
using System;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

[Serializable]
public class DistributedConnection : RoadConnection
{
	public DistributedConnection()
	{
	}

	public DistributedConnection(int weight, CrossRoad crossRoad)
	{
		Type = TypeConnection.Distributed;
		_weight = weight;
		_toCrossRoad = crossRoad;
	}

	[JsonIgnore]
	public override int Weight { get { return _weight; } }

	/// <summary>
	/// The result can be far below zero (weight 3 minus 400 gives -397), and CrossRoad's weighted
	/// pick skips negative priorities.
	/// </summary>
	public override RoadConnectionState GetPriorityRoute(int totalWeight, int totalAgents)
	{
		// Float math keeps the fraction before the multiply by 100; e.g. 2 agents, weight total 10, 5
		// agents gives 2*10/5*100 = 400.
		float agentsRate = totalAgents > 0 ? ((float)AgentsEntryCount * totalWeight / totalAgents * 100) : 0;
		return new RoadConnectionState()
		{
			Connection = this,
			Priority = Weight - agentsRate,
		};
	}
}
