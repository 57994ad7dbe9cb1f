/*
 * Leaf that fetches the grow-house controller under growhouse on every tick, asks it to try auto
 * delivery, and succeeds whatever the attempt does.
 */
using System;
using UnityEngine;
using CoreEditor;
using GameConstants;
using Behaviour;

[Serializable]
public class StaffAutoDeliveryTask : HumanTask
{
	[NonSerialized]
	protected GrowHouseBehaviourController _growhouseController;

	private string GrowhouseControllerKey = "growhouse";

	public StaffAutoDeliveryTask() { }

	public override NodeState Tick(float deltaTime)
	{
		_growhouseController = Context.Evaluate<GrowHouseBehaviourController>(GrowhouseControllerKey);
		_growhouseController.TryAutoDelivery();
		return SetState(NodeState.Succeed);
	}
}
