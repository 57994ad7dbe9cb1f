/*
 * Starts or stops the view's spawn controller in one step, then succeeds. If the game is not yet
 * initialized, it fails without touching spawning.
 */
using System;
using Behaviour;
using Core;
using Core.Data;
using UnityEngine;

[Serializable]
public class DisableHumansTask : TreeNode
{
	#region Public properties

	public bool Restore;
	#endregion
	
	public DisableHumansTask()
	{
		
	}
	
	#region Overrides

	protected override void OnStart()
	{
		if (!Game.Initialized.Value)
		{
			SetState(NodeState.Failed);
			return;
		}

		// Restore restarts spawning; otherwise Stop is called with true.
		if (Restore)
		{
			MonoSingleton<ViewController>.Instance.SpawnController.Start();
		}
		else
		{
			MonoSingleton<ViewController>.Instance.SpawnController.Stop(true);
		}
		
		SetState(NodeState.Succeed);
		
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
