/*
 * Behaviour-tree node that, when started, sets the recon cheat-probability flag from CheatState
 * and succeeds at once.
 */
using System;
using System.Runtime.CompilerServices;
using Behaviour;
using UnityEngine;

[Serializable]
public class SetCheatReconProbabilityTask : TreeNode
{
	public bool CheatState;

	protected override void OnStart()
	{
		Game.Controller.Recon.IsCheatReconProbability.Set(CheatState, false);
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		// No work happens per tick; this only reports the state that OnStart set.
		return State;
	}
}
