/*
 * Leaf that starts watering on the planter resolved by StaffPlanterTask and succeeds at once; only
 * a missing planter makes it fail.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
public class ExecuteWateringTask : StaffPlanterTask
{
	public ExecuteWateringTask()
	{
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_planterController == null)
		{
			UnityEngine.Debug.LogError("ExecuteWateringTask: _planterController is null");
			return SetState(NodeState.Failed);
		}

		_planterController.WateringStart();

		return SetState(NodeState.Succeed);
	}
}
