/*
 * Resolves the human's movement component from the context in OnInit, but succeeds immediately in
 * OnStart, so Tick just returns that stored Succeed state.
 */
using System;
using Behaviour;
using Core.Data;
using CoreEditor;
using UnityEngine;

[Serializable]
[Category("Human Behaviour")]
public class WaitForRoute : HumanTask
{
	[SerializeField]
	private string movementComponentKey = "HumanMovementComponent";

	[NonSerialized]
	private HumanMovementComponent _movementComponent;

	protected override void OnInit() {
		base.OnInit();
		_movementComponent = 
			Context.Evaluate<HumanMovementComponent>(movementComponentKey);
	}

	protected override void OnStart() {
		base.OnStart();
		SetState(NodeState.Succeed);
	}

	private void OnIsMovingChanged(bool value) {
		_movementComponent.IsMoving.ValueChanged -= OnIsMovingChanged;
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime) {
		return State;
	}

}
