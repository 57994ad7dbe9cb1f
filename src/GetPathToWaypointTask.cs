/*
 * Leaf that sends the human toward the waypoint stored under waypointKey, unless the human is
 * already on it; a missing waypoint fails.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable, Category("Human Behaviour")]
public class GetPathToWaypointTask : HumanTask
{
	[NonSerialized]
	private Waypoint _targetWaypoint;

	public string waypointKey = "Waypoint";

	public GetPathToWaypointTask()
	{
	}

	protected override void OnStart()
	{
		base.OnStart();
		// Read on every start, not at init, so each run sees the current context value.
		_targetWaypoint = Context.Evaluate<Waypoint>(waypointKey);
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_targetWaypoint == null)
		{
			return SetState(NodeState.Failed);
		}

		if (!_targetWaypoint.IsGameObjectOnWaypoint(_target.transform))
		{	
			_target.Waypoint.Set(_targetWaypoint.WaypointController, true);
		}
		return SetState(NodeState.Succeed);
	}
}
