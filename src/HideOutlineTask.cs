/*
 * Finds the building by BuildingId, treats its behaviour as a grow house, and deselects each
 * planter whose Id equals PlanterId, then succeeds.
 */
using System;
using Behaviour;

[Serializable]
[CoreEditor.Category("GameActions")]
public class HideOutlineTask : TreeNode
{
	#region Public properties

	public WindowType WindowType;

	public string BuildingId;
	public string PlanterId;
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		IBuildingController building = Game.Controller.City.GetBuilding(BuildingId);
		
		var growHouse = building.Behaviour as GrowHouseBehaviourController;
		var planters = growHouse.Planters;

		// Every matching planter is deselected; with no match nothing changes and the node still
		// succeeds.
		foreach (var planterController in planters)
		{
			if (planterController.Id == PlanterId)
			{
				planterController.Select(false);
			}
		}

		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
