/*
 * Leaf that asks the route balancer for a route for this human's controller and, when one is
 * returned, sets it as the human's waypoint and succeeds; null fails.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable, Category("Human Behaviour")]
public class GetRouteTask : HumanTask
{
	public GetRouteTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
	}

	protected override void OnStart()
	{
	}

	public override NodeState Tick(float deltaTime)
	{
		var route = Game.Controller.RouteBalancer.GetRouteForHuman(_target.Controller);
		if (route != null)
		{
			_target.Waypoint.Set(route, true);
			return SetState(NodeState.Succeed);
		}

		return SetState(NodeState.Failed);
	}
}
