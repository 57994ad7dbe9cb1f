/*
 * Condition leaf for the camera tree that resolves a building controller from the context at init
 * and succeeds only while that building's look is Inside.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable, Category("GameCamera")]
public class IsInsideBuildingCheckTask : TreeNode
{
	[NonSerialized]
	private IBuildingController _buildingController;

	public string buildingControllerKey = "BuildingController";

	public IsInsideBuildingCheckTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		_buildingController = Context.Evaluate<IBuildingController>(buildingControllerKey);
	}

	public override NodeState Tick(float deltaTime)
	{
		// A key with no matching controller leaves the field null, which is logged and treated as
		// failure.
		if (_buildingController == null)
		{
			UnityEngine.Debug.LogError("IsInsideBuildingCheckTask: _buildingController is null");
			return SetState(NodeState.Failed);
		}

		if (_buildingController.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside)
		{
			return SetState(NodeState.Succeed);
		}

		return SetState(NodeState.Failed);
	}
}
