/*
 * Copies IsNeedDropSeed onto the first planter of the grow house found under BuildingKey and
 * succeeds, even when the grow house has no planter.
 */
using System;
using Behaviour;
using Core;
using System.Linq;

[Serializable]
public class TryDropSeedTask : TreeNode
{
	#region Public properties
	
	public string BuildingKey;
	public string PlanterKey;
	public bool IsNeedDropSeed;
	
	#endregion
	
	#region Private fields

	[NonSerialized]
	private 	IPlanterController 			_planterController;
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		IBuildingController building = Game.Controller.City.GetBuilding(BuildingKey);
		// The as-cast gives null when the building's behaviour is not a
		// GrowHouseBehaviourController.
		var growHouse = building.Behaviour as GrowHouseBehaviourController;

		_planterController = growHouse.Planters.FirstOrDefault();
		if (_planterController != null)
			_planterController.IsNeedDropSeed = IsNeedDropSeed;
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float dt)
	{
		return State;
	}

	#endregion
}
