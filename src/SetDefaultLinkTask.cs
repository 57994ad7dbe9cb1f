/*
 * Refreshes the city's default delivery linkage when the delivery controller is a
 * CityDeliveryController, and succeeds in OnStart either way.
 */
using Behaviour;
using Core;
using Core.Data;
using CoreEditor;
using DeliverySystem;

[System.Serializable]
public class SetDefaultLinkTask : TreeNode
{
	protected override void OnStart()
	{
		var behaviour = Game.Controller.City.DeliveryController as CityDeliveryController;
		if (behaviour != null) {
			behaviour.UpdateDefaultLinkage();
		}
		SetState (NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
