/*
 * Condition leaf that succeeds while the human's movement component has a move in progress and
 * fails otherwise; no route object is inspected.
 */
using System;
using UnityEngine;
using Behaviour;
using CoreEditor;

[Serializable, Category("Human Behaviour")]
public class HasRouteTask : HumanTask
{
	public HasRouteTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_target.HumanMovementComponent.IsInProgress)
		{
			return SetState(NodeState.Succeed);
		}
		return SetState(NodeState.Failed);
	}		
}
