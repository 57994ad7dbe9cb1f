/*
 * Leaf that plants into the planter resolved by StaffPlanterTask, succeeding only when
 * autoplanting is on and the planter is empty; otherwise it fails without planting.
 */
using System;
using Behaviour;
using CoreEditor;

// Autoplant an empty planter if possible
[Serializable]
public class ExecuteAutoPlantTask : StaffPlanterTask
{
	public ExecuteAutoPlantTask()
	{
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_planterController == null)
		{
			UnityEngine.Debug.LogError("ExecuteAutoPlantTask: _planterController is null");
			return SetState(NodeState.Failed);
		}

		if (_planterController.Autoplanting.Value && !_planterController.HasPlant.Value)
		{
			_planterController.Plant();
			return SetState(NodeState.Succeed);
		}

		return SetState(NodeState.Failed);
	}
}
