/*
 * Asks the game's route balancer for a route from the target human to the sell house named by
 * SellHouseID. It sets that route as the human's waypoint and succeeds, or fails when no route
 * comes back.
 */
using UnityEngine;
using CoreEditor;


[System.Serializable]
[Category ("Human Behaviour")]
public class SetRouteToSellHouseTask : HumanTask
{
	public string SellHouseID;

	protected override void OnInit ()
	{
		base.OnInit ();
	}

	protected override void OnStart ()
	{
	}

	public override Behaviour.NodeState Tick (float deltaTime)
	{
        var rb = Game.Controller.RouteBalancer;
        var wc = rb.GetRouteToSellHouseForHuman (_target.Controller, SellHouseID);

		if(wc != null)
		{
			_target.Waypoint.Set (wc, true);
			return SetState (Behaviour.NodeState.Succeed);
		}
		return SetState (Behaviour.NodeState.Failed);
	}
}
