/*
 * Finds the first planter of the grow house under BuildingKey and, when its current plant's strain
 * name equals StrainKey, passes SuccessfulCount to the plant's SetSuccessful and succeeds.
 */
using System;
using Behaviour;
using Core;
using System.Linq;
using UnityEngine;

[Serializable]
[CoreEditor.Category("GameActions")]
public class SetupSuccessfulGrowthStrain : TreeNode
{
	#region Public properties
	
	public string BuildingKey;
	public string PlanterKey;
	
	public string StrainKey;
	
	/// <summary>
	/// Range limits the inspector slider to 1 through 4; values assigned in code are not clamped.
	/// </summary>
	[Range(1, 4)]
	public int SuccessfulCount;
	#endregion
	
	#region Private fields

	[NonSerialized]
	private 	IPlanterController 			_planterController;
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		IBuildingController building = Game.Controller.City.GetBuilding(BuildingKey);
		var growHouse = building.Behaviour as GrowHouseBehaviourController;
		
		// Only the first planter of the grow house is considered; an empty planter list yields
		// null.
		_planterController = growHouse.Planters.FirstOrDefault();
		
		// Without a planter, or when the strain name differs, no state is set here.
		if(_planterController != null && _planterController.CurrentPlant.Strain.StrainName == StrainKey)
		{
			_planterController.CurrentPlant.SetSuccessful(SuccessfulCount);
			SetState(NodeState.Succeed);
		}
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
