/*
 * Leaf that harvests the planter resolved by StaffPlanterTask when its current plant exists and
 * reports CanHarvest; a missing planter, no plant or an unready plant fails.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
public class ExecuteHarvestTask : StaffPlanterTask
{
	public ExecuteHarvestTask()
	{
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_planterController == null)
		{
			UnityEngine.Debug.LogError("ExecuteHarvestTask: _planterController is null");
			return SetState(NodeState.Failed);
		}

		if(_planterController.CurrentPlant != null && _planterController.CurrentPlant.CanHarvest)
		{
			_planterController.Harvest();
			return SetState(NodeState.Succeed);
		}
		return SetState(NodeState.Failed);
	}
}
